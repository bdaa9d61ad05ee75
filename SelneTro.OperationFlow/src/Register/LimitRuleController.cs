/*
 * Enforces usage limits for unregistered users by combining three services resolved at
 * construction: the register state, a buy rule that tests total time, and a free rule that tracks
 * free exports. UI hooks arrive through RegisterEvent and are called when a limit is hit.
 * CheckingOperate fires its hook at most once until ResetOperate re-arms it, and
 * CheckingExportComplete lets the free rule update its count after an export.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.Permission;
using System;
using System.Windows;

namespace SelneTro.OperationFlow.Register
{
    public class LimitRuleController
    {
        #region 属性字段

        private ILog _Logger;
        private IRegister _Register;
        private IBuyRule _BuyRule;
        private IFreeRule _FreeRule;
        /// <summary>
        /// Set only by RegisterEvent. Until then it is null, and every hook invocation is skipped.
        /// </summary>
        private LimitEventRequestEntity _LimitEntity;

        /// <summary>
        /// Latch for CheckingOperate. It starts true, turns false after the time-limit hook fires,
        /// and only ResetOperate sets it back.
        /// </summary>
        private bool _IsCheckingOperate = true;

        #endregion

        #region 构造方法

        public LimitRuleController()
        {
            _Logger = Application.Current.GetService<ILog>();

            _Register = Application.Current.GetService<IRegister>();
            _BuyRule = Application.Current.GetService<IBuyRule>();
            _FreeRule = Application.Current.GetService<IFreeRule>();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 注册事件
        /// </summary>
        /// <param name="entity"></param>
        public void RegisterEvent(LimitEventRequestEntity entity)
        {
            _LimitEntity = entity;
        }

        /// <summary>
        /// 验证导出
        /// </summary>
        /// <param name="entity"></param>
        public void CheckingExport(CheckingExportRequestEntity entity)
        {
            bool isCanExport = false;
            // If the register service is missing, the comparison with true fails, so the user
            // counts as not registered.
            var isRegister = _Register?.IsRegister(out var response) == true;

            // The callback receives true only when the free allowance is used up, the user is not
            // registered and the buy rule's total-time check returns true. In every other case it
            // receives false.
            if (!WithInFreeNum() && !isRegister)
            {
                isCanExport = _BuyRule?.LimitTotalTimeRule(entity.TotalTime) == true;

                if (isCanExport)
                {
                    // Fires before the callback below, and only on the path where isCanExport
                    // became true.
                    _LimitEntity?.ShowExportAction?.Invoke();
                }
            }
            entity?.CalBackAction?.Invoke(isCanExport);
        }

        /// <summary>
        /// 验证操作
        /// </summary>
        /// <param name="totalFrame"></param>
        public void CheckingOperate(long totalFrame, LimitUpgradeAction limitUpgrade)
        {
            if (!_IsCheckingOperate)
            {
                return;
            }

            if (!WithInFreeNum())
            {
                // The buy rule is evaluated first. Because && short-circuits, the register check
                // runs only when the buy rule returns true.
                if (_BuyRule?.LimitTotalTimeRule(totalFrame) == true && _Register?.IsRegister(out var response) != true)
                {
                    _IsCheckingOperate = false;
                    _LimitEntity?.ShowTimeLimitAction?.Invoke(limitUpgrade);
                }
            }
        }

        /// <summary>
        /// 导出完毕
        /// </summary>
        public void CheckingExportComplete()
        {
            try
            {
                // Exceptions from the free rule are logged and swallowed, so a failure here does
                // not reach the caller of export completion.
                _FreeRule?.LimitExportFreeNum();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// 充值拦截操作
        /// </summary>
        public void ResetOperate()
        {
            if (!_IsCheckingOperate)
            {
                _IsCheckingOperate = true;
            }
        }

        #endregion


        #region private

        private bool WithInFreeNum()
        {
            // If the free rule service is missing, the result counts as not within the free
            // number.
            var isWithIn = _FreeRule?.LimitFreeNum() == true;
            return isWithIn;
        }
        #endregion
    }
}
