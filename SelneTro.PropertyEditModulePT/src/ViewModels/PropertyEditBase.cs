/*
 * Base for the property-panel view models. Each subclass supplies its view through EditContainer,
 * reloads in UpdatePropertyValue, and reports edits by filling OldValue and NewValue and calling
 * SavePropertyEdit. The save raises PropertyEditMainView's static ActionEditCompletedEvent with
 * ElementType, the clip given at construction and both snapshots; with no subscriber nothing
 * happens.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using SelneTro.DependencyInjection;
using System.Windows;
using SelneTro.GAService.ITF;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    /// <summary>
    /// 属性编辑 一级
    /// </summary>
    public abstract class PropertyEditBase : TranslationViewModel
    {
        protected readonly IGAService GaService;

        #region 对外提供接口
        public abstract object EditContainer { get; }

        /// <summary>
        /// 每次更新属性编辑
        /// </summary>
        public abstract void UpdatePropertyValue(object editClip);
        #endregion

        protected TimeLineItemType ElementType { get; set; }

        #region 标题 主视图名称替换
        /// <summary>
        /// Title translates TitleKey again on every read, so a subclass must set the key before the
        /// view reads Title.
        /// </summary>
        public string TitleKey { get; set; }

        [Translation]
        public string Title
        {
            get
            {
                return LanguageExtend._T(TitleKey);
            }
        }
        #endregion

        protected PropertyEditBase(ILog logger, object editClip)
        {
            Logger = logger;
            EditClip = editClip;
            // Resolved once from Application.Current when the view model is created.
            GaService = Application.Current.GetService<IGAService>();
        }

        #region 子类属性
        protected ILog Logger { get; }

        /// <summary>
        /// 保存用于创建轨道元素参数的实参
        /// </summary>
        internal object EditClip { get; }

        /// <summary>
        /// 属性编辑 修改后的数值
        /// </summary>
        protected AbstractPropertiesModel NewValue { get; set; }

        /// <summary>
        /// 属性编辑 初始化的数值
        /// </summary>
        protected AbstractPropertiesModel OldValue { get; set; }
        #endregion

        #region 保存PropertyEdit的操作
        /// <summary>
        /// Sends the snapshots passed in instead of the stored ones, leaving NewValue and OldValue
        /// unchanged.
        /// </summary>
        protected void SavePropertyEdit(AbstractPropertiesModel newValue, AbstractPropertiesModel oldValue)
        {
            PropertyEditMainView.ActionEditCompletedEvent?.Invoke(ElementType, EditClip, newValue, oldValue);
        }

        public virtual void SavePropertyEdit()
        {
            // 将具体的数据反回给对应的数据
            PropertyEditMainView.ActionEditCompletedEvent?.Invoke(ElementType, EditClip, NewValue, OldValue);
        }
        #endregion
    }
}
