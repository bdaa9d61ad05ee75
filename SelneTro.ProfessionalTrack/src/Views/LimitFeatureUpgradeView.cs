/*
 * Builds a small fixed-width dialog in code, with a title line, a text box and a default OK
 * button, so pressing Enter also triggers OK. OK sends the typed licence key to the back end's
 * online registration call. The back end answers through three callbacks, each marshalled onto the
 * window's dispatcher. One shows a titled message, one shows a check-connection message, and on
 * success one broadcasts UpdateRegisterInfo and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using MVVMLight.Messaging;
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model.EnumType;
using SelneTro.Permission;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;

namespace SelneTro.ProfessionalTrack.Views
{
    /// <summary>
    /// Enter licence key: the key goes to the back end's online activation; on success the
    /// registration info is refreshed (UpdateRegisterInfo) and the window closes.
    /// </summary>
    public class LimitFeatureUpgradeView : Window
    {
        private readonly TextBox _licenseCode = new TextBox { Margin = new Thickness(0, 8, 0, 8) };
        /// <summary>
        /// Resolved once, when the window is constructed. If the service is null, the message
        /// callbacks show nothing at all.
        /// </summary>
        private readonly IDialogService _dialogService = Application.Current.GetService<IDialogService>();

        public LimitFeatureUpgradeView()
        {
            Title = LanguageExtend._T("MenuView_Enter_License_Key");
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = LanguageExtend._T("Common_OK"), MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => Activate(_licenseCode.Text);
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = Title });
            panel.Children.Add(_licenseCode);
            panel.Children.Add(ok);
            Content = panel;
        }

        private void Activate(string licenseCode)
        {
            // Blank or whitespace-only input sends nothing and gives no feedback. Any other text
            // is sent exactly as typed, without trimming.
            if (string.IsNullOrWhiteSpace(licenseCode))
                return;
            // Each callback is wrapped in Dispatcher.Invoke, so it reaches the UI on the window's
            // own thread no matter which thread the back end calls it from.
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Register.OnlineRegister",
                Data = new OnlineRegisterRequestEntity
                {
                    LicenseCode = licenseCode,
                    DialogMessageAction = (title, message) => Dispatcher.Invoke(() =>
                        _dialogService?.ShowMessageDialog(new DialogOptions { DialogTitle = title, DialogMessage = message })),
                    NewworkAction = () => Dispatcher.Invoke(() =>
                        _dialogService?.ShowMessageDialog(new DialogOptions { DialogMessage = LanguageExtend._T("Common_Check_Connection") })),
                    RegisterSuccessAction = () => Dispatcher.Invoke(() =>
                    {
                        // The message is sent before Close, so receivers refresh the registration
                        // info while this window still exists.
                        Messenger.Default.Send(true, MessageTokenType.UpdateRegisterInfo);
                        Close();
                    })
                }
            });
        }
    }
}
