/*
 * Base for property editors bound to one clip of type T, with before and after property snapshots
 * of type TS. It keeps the clip in its own type and holds the snapshots for subclasses to fill. It
 * also exposes Reset and Apply-to-all commands whose handlers are virtual, so each subclass
 * supplies its own behaviour.
 */
using SelneTro.GAService.Models.Material;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using System.Windows.Input;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public abstract class PropertyEditBaseVm<T, TS> : PropertyEditBase
        where TS : AbstractPropertiesModel
    {
        protected PropertyEditBaseVm(ILog logger, T editClip) : base(logger, editClip)
        {
            // The clip is also passed to the base; keeping it here as T spares subclasses a cast.
            this.EditClipContent = editClip;
        }

        /// <summary>
        /// 是否应用到所有
        /// </summary>
        protected bool IsApplyAll { get; set; }

        /// <summary>
        /// 重置
        /// </summary>
        public ICommand ResetCmd => new RelayCommand(this.ResetCmdHandler, this.CanResetCmdHandler);

        /// <summary>
        /// 应用到所有视频
        /// </summary>
        public virtual ICommand ApplyToAllCmd => new RelayCommand(this.ApplyToAllCmdCmdHandler, this.CanApplyToAllCmdHandler);

        /// <summary>
        /// 应用到所有视频保存属性
        /// </summary>
        protected abstract void SaveEditProperties();

        /// <summary>
        /// 编辑项
        /// </summary>
        public T EditClipContent { get; }

        /// <summary>
        /// 属性修改后的值
        /// </summary>
        protected TS NewPropertyValue { get; set; }

        /// <summary>
        /// 属性修改前的值
        /// </summary>
        protected TS OldPropertyValue { get; set; }

        /// <summary>
        /// 重置的时候可用性的事件Handelr
        /// </summary>
        /// <returns>重置是否可用</returns>
        protected virtual bool CanResetCmdHandler()
        {
            // By default Reset stays enabled; subclasses override this to enable it only when
            // something differs from the defaults.
            return true;
        }

        /// <summary>
        /// 重置发生时候的实际事件走向
        /// </summary>
        protected virtual void ResetCmdHandler()
        {
        }

        /// <summary>
        /// 应用到所有视频的时候可用性的事件Handelr
        /// </summary>
        /// <returns>应用到所有视频是否可用</returns>
        protected virtual bool CanApplyToAllCmdHandler()
        {
            // By default Apply-to-all stays enabled.
            return true;
        }

        /// <summary>
        /// 应用到所有更多的时候实际事件的走向
        /// </summary>
        protected virtual void ApplyToAllCmdCmdHandler()
        {
            // Records a BasicApplyToAllGaModel behaviour through GaService; overrides call this
            // after their own saving so the record is still made.
            GaService.RecordBehavior(new BasicApplyToAllGaModel());
        }
    }
}
