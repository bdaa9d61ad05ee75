using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.Register;
using SelneTro.RegistModule.ITF;
using SelneTro.RegistModule.Views;
using SelneTro.UICommon.ITF;
using System;

namespace SelneTro.RegistModule.Impl
{
    /// <summary>
    /// Runs the back end's LimitRuleController and shows its limit dialogs; their Upgrade button
    /// opens the online store.
    /// </summary>
    public class LimitRuleDialogService : ILimitRuleDialogService
    {
        private readonly IShowModalBox _showModalBox;
        private LimitRuleController _limitRule;

        public LimitRuleDialogService(IShowModalBox showModalBox)
        {
            _showModalBox = showModalBox;
        }

        /// <summary>Created on first use, once the back end's services are registered.</summary>
        private LimitRuleController LimitRule
        {
            get
            {
                if (_limitRule == null)
                {
                    _limitRule = new LimitRuleController();
                    _limitRule.RegisterEvent(new LimitEventRequestEntity
                    {
                        ShowExportAction = () => Show(new ExportInfoView()),
                        ShowTimeLimitAction = action => Show(new TimeLimitView())
                    });
                }
                return _limitRule;
            }
        }

        public void CheckingExport(int totalFrame, Action<bool> callback)
        {
            LimitRule.CheckingExport(new CheckingExportRequestEntity { TotalTime = totalFrame, CalBackAction = callback });
        }

        public void CheckingOperate(CheckingOperateRequestEntity entity)
        {
            LimitRule.CheckingOperate(entity.TotalFrame, entity.UpgradeAction);
        }

        /// <summary>Shows a limit dialog; true (Upgrade) opens the store.</summary>
        private void Show(LimitDialog view)
        {
            _showModalBox.ShowModalBoxAsync(view, upgrade =>
            {
                if (upgrade)
                {
                    using (var register = new RegisterController())
                    {
                        register.ShowOnlineRegister();
                    }
                }
            });
        }
    }
}
