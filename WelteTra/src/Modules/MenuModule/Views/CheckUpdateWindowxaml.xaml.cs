/*
 * Drives the update window as a small state machine through CheckUpdateWindowVM's visibility
 * flags: checking, then found or no update, then downloading, then fully downloaded. The update
 * response either comes from the constructor or is fetched by CheckUpdate on a thread-pool thread.
 * The constructor registers progress, completion and error callbacks with the ApplicationUpdate
 * singleton, and the download itself is started and stopped through ApiClient. Every close stops
 * the download in OnClosed. Applying the update starts the downloaded installer and ends the
 * process.
 */
using WelteTra.Modules.MenuModule.ViewModels;
using WelteTra.Services;
using SelneTro.Bll;
using SelneTro.Common;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.Themes;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WelteTra.Modules.MenuModule.Views
{
    /// <summary>
    /// CheckUpdateWindowxaml.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateWindowxaml : MetroWindow
    {
        /// <summary>
        /// Created by the window itself and disposed in OnClosed.
        /// </summary>
        private readonly CheckUpdateWindowVM _vm = new CheckUpdateWindowVM();
        private readonly IDialogService m_dialogService;
        private ILog m_logger;

        /// <summary>
        /// Either passed in or null. CheckUpdate replaces it, and the completion callback later
        /// stores the downloaded file's path on it.
        /// </summary>
        private UpdateResponseEntity _UpdateReponseEntity;
        private bool _autoStart;

        public CheckUpdateWindowxaml(UpdateResponseEntity entity, bool autoStart = false, bool showTaskbar = false)
        {
            this.InitializeComponent();
            m_logger = Application.Current.GetService<ILog>();
            m_dialogService = Application.Current.GetService<IDialogService>();
            // The owner is the single active window, or null if no window is active.
            this.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            this.ShowInTaskbar = showTaskbar;

            this.Loaded += CheckUpdateWindowxaml_Loaded;
            this.Unloaded += CheckUpdateWindowxaml_Unloaded;

            // Needed because every Visibility flag starts as Visible; only the checking panel
            // stays shown.
            _vm.FindUpdateVisible = Visibility.Collapsed;
            _vm.NoUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadFullVisible = Visibility.Collapsed;
            _vm.CheckingUpdateVisible = Visibility.Visible;
            _autoStart = autoStart;
            // The error callback switches to the UI thread with Dispatcher.Invoke before it
            // touches DialogResult and Close.
            SingletonBase<ApplicationUpdate>.Instance.AddUpdateVersionEvent(Instance_ReportProcess, Instance_FullyDownloaded, Instance_DownLoadError);

            _UpdateReponseEntity = entity;
            if (entity != null)
            {
                _vm.UpgradeInfos = entity.UpgradeInfos;
            }

            this.DataContext = _vm;
        }

        private void Instance_DownLoadError(Exception exception)
        {
            // The exception is logged and the window closes with DialogResult set to true. A
            // ShowDialog caller therefore receives true here as well.
            this.Dispatcher.Invoke(() =>
            {
                m_logger?.Log(LogType.ERROR, exception?.Message, exception);
                // 更新失败，关闭更新窗口
                this.DialogResult = true;
                Close();
            });
        }

        private void Instance_FullyDownloaded(object sender, EventArgs e)
        {
            if (_UpdateReponseEntity != null)
            {
                // The sender carries the downloaded file path. A sender that is not a string
                // stores null, and BtnApplayUpdate_Click then does nothing.
                _UpdateReponseEntity.FullyDownLoadPath = sender as string;
                // The message comes from a translation key with the latest version number
                // inserted.
                ShowDownLoadFullyWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr,
                    LanguageExtend._T("CheckUpdateWindow_Version_Downloaded_Message", _UpdateReponseEntity.UpdateInfo.LatestVersion));
            }
        }

        private void Instance_ReportProcess(int Percentage)
        {
            _vm.UpdateProgress = Percentage;
        }

        private void CheckUpdateWindowxaml_Loaded(object sender, RoutedEventArgs e)
        {
            // With autoStart, the check is skipped and the download starts as if OK had been
            // clicked; the handler gets null arguments.
            if (_autoStart)
            {
                _vm.CheckingUpdateVisible = Visibility.Collapsed;
                //开始更新版本
                btnApplayOK_Click(null, null);
            }
            else
            {
                if (_UpdateReponseEntity == null)
                {
                    //异常更新信息
                    Task.Run(() =>
                    {
                        CheckUpdate();
                    });
                }
                else
                {
                    // A response whose CheckUpdate is false shows the no-update panel; otherwise
                    // its version and notes are shown.
                    if (_UpdateReponseEntity != null && !_UpdateReponseEntity.CheckUpdate)
                    {
                        ShowNoUpdateWindow();
                    }
                    else
                    {
                        ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr,
                            _UpdateReponseEntity.UpdateDescription);
                    }
                }
            }
        }

        private void CheckUpdateWindowxaml_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs on every close, whichever button caused it, so any download in progress is
            // stopped before the view model is disposed.
            ApiClient.StopUpdateVersion();
            _vm?.Dispose();
            base.OnClosed(e);
        }

        public void CheckUpdate()
        {
            try
            {
                // A null response and a response with CheckUpdate false both lead to the no-update
                // panel.
                _UpdateReponseEntity = ApiClient.CheckVersion();
                if (_UpdateReponseEntity != null && _UpdateReponseEntity.CheckUpdate)
                {
                    _vm.UpgradeInfos = _UpdateReponseEntity.UpgradeInfos;
                    //查找到需要更新的新版本
                    ShowFindUpdateWindow(_UpdateReponseEntity.UpdateVersionDisPlayStr,
                        _UpdateReponseEntity.UpdateDescription);
                }
                else
                {
                    //已经是最新版本
                    ShowNoUpdateWindow();
                }
            }
            catch (Exception)
            {
                // 检查更新异常
                this.Dispatcher.Invoke(() =>
                {
                    // This path runs on a worker thread, so the dialog is shown through the
                    // Dispatcher. The panel stays on checking after this error.
                    m_dialogService?.ShowMessageDialog(new DialogOptions
                    {
                        DialogTitle = LanguageExtend._T("DialogView_Tip_Title"),
                        Buttons = ButtonType.OK,
                        DialogMessage = LanguageExtend._T("CheckUpdateWindow_Unable_Check_Update", Environment.NewLine)
                    });
                });
            }
        }

        private void ShowFindUpdateWindow(string versionDis, string updateDes)
        {
            // Each Show method makes exactly one panel Visible and collapses the other four.
            _vm.FindUpdateVisible = Visibility.Visible;
            _vm.DownLoadUpdateVisible = Visibility.Collapsed;
            _vm.CheckingUpdateVisible = Visibility.Collapsed;
            _vm.NoUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadFullVisible = Visibility.Collapsed;
            _vm.VersionInfo = versionDis;
            _vm.UpdateDescription = updateDes;
        }

        private void ShowNoUpdateWindow()
        {
            _vm.FindUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadUpdateVisible = Visibility.Collapsed;
            _vm.CheckingUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadFullVisible = Visibility.Collapsed;
            _vm.NoUpdateVisible = Visibility.Visible;
        }

        private void ShowDownLoadFullyWindow(string versionDis, string updateDes)
        {
            _vm.FindUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadUpdateVisible = Visibility.Collapsed;
            _vm.CheckingUpdateVisible = Visibility.Collapsed;
            _vm.NoUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadFullVisible = Visibility.Visible;
            _vm.VersionInfo = versionDis;
            _vm.UpdateDescription = updateDes;
        }

        private void btn_Close_Click(object sender, MouseButtonEventArgs e)
        {
        }

        private void gridHeader_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove requires the left button to be down, so other moves are marked handled and
            // ignored. Any exception it throws is logged.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.ERROR, ex.Message, ex);
            }
        }

        private void btnDownloadCancel_Click(object sender, RoutedEventArgs e)
        {
            // Stops the download first; OnClosed calls StopUpdateVersion again while closing.
            ApiClient.StopUpdateVersion();
            this.Close();
        }

        private void btnApplayOK_Click(object sender, RoutedEventArgs e)
        {
            // Switches from the found panel to the progress panel before starting. If
            // StartUpdateVersion throws, an error dialog is shown, the error is logged and the
            // progress panel stays visible.
            _vm.FindUpdateVisible = Visibility.Collapsed;
            _vm.DownLoadUpdateVisible = Visibility.Visible;

            try
            {
                ApiClient.StartUpdateVersion();
            }
            catch (Exception ex)
            {
                //下载异常
                m_dialogService?.ShowMessageDialog(new DialogOptions
                {
                    DialogTitle = LanguageExtend._T("Common_Error"),
                    Buttons = ButtonType.OK,
                    DialogMessage = LanguageExtend._T("CheckUpdateWindow_Download_Failed", Environment.NewLine)
                });
                m_logger.Log(LogType.ERROR, ex.Message, ex);
            }
        }

        private void btnApplayCancel_Click(object sender, RoutedEventArgs e)
        {
            ApiClient.StopUpdateVersion();
            this.Close();
        }

        private void btnNoUseUpdateOK_Click(object sender, RoutedEventArgs e)
        {
            // Leaving from the no-update panel clears the pending update instead of only stopping
            // it.
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void btnCheckingOK_Click(object sender, RoutedEventArgs e)
        {
            //取消后续自动行为
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            //取消后续自动行为
            ApiClient.ClearUpdateVersion();
            this.Close();
        }

        private void BtnApplayUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Reached after the completion callback, which is where the path is set. The installer
            // is started with the upgrade argument, and the process exits with code 0 right
            // afterwards.
            if (!string.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
            {
                var startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = _UpdateReponseEntity.FullyDownLoadPath,
                    Arguments = "/ISMMUPGRADE",
                };
                System.Diagnostics.Process.Start(startInfo);
                Environment.Exit(0);
            }
        }

        private void BtnCancelUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(_UpdateReponseEntity.FullyDownLoadPath))
            {
                // Opens Explorer at the download folder only when a file was downloaded; the
                // window closes in either case.
                System.Diagnostics.Process.Start("explorer.exe", PathUtils.DownLoadPath);
            }
            this.Close();
        }

        private void listUpgradeInfos_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-raises the wheel input as a new event whose source is scrollUpgradeInfos, so the
            // wheel over the list scrolls that scroll viewer.
            base.OnPreviewMouseWheel(e);
            var arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = this.scrollUpgradeInfos
            };
            this.scrollUpgradeInfos.RaiseEvent(arg);
        }
    }
}
