/*
 * Routes two messenger tokens to the UI: DialogOptions go to the injected dialog service, and an
 * Action goes to the wait window's ShowWait. Both registrations are made in the constructor, so an
 * instance must exist before any such message is sent.
 */
namespace WelteTra.Services
{
    using SelneTro.Common;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.UICommon;
    using SelneTro.UICommon.Dialog;
    using EnumType = SelneTro.UICommon.EnumType;
    using MVVMLight.Messaging;
    using System;
    using System.Windows;

    /// <summary>
    /// 中心转发器
    /// </summary>
    public class MessengerCenter
    {
        IDialogService m_dialogService;

        public MessengerCenter(IDialogService in_dialogService)
        {
            m_dialogService = in_dialogService;
            Init();
        }


        void Init()
        {

            Messenger.Default.Register<DialogOptions>(
                this,
                EnumType.TimeLineTokenType.ShowDialog,
                ShowDialog);

            Messenger.Default.Register<Action>(this, EnumType.TimeLineTokenType.ShowWaitDialog, (action) =>
            {
                WelteTra.Modules.StoryModule.View.WaitWindow.ShowWait(action);
            });
        }


        void ShowDialog(DialogOptions options)
        {
            m_dialogService.ShowMessageDialog(options);
        }
    }
}
