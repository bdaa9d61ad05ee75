/*
 * Presents an effect clip's display name in the property panel. The constructor copies the name
 * once from the clip's raw model and sets ElementType to Effect, which tags any save event the
 * base class raises. Each read of EditContainer builds a new EffectPropertyEditView bound to this
 * instance.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;

using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class EffectPropertyEditVm : PropertyEditBase
    {
        private string _displayName;
        private readonly AddFilterContent _filterContent;

        /// <summary>
        /// 名称
        /// </summary>
        [Translation("PropertyEdit_Name")]
        public string Name_Name { get; private set; }

        #region Construct
        public EffectPropertyEditVm()
            : base(null, null)
        {
        }

        /// <summary>
        /// editClip and its RawModel must be non-null, because both are dereferenced to read the
        /// display name.
        /// </summary>
        public EffectPropertyEditVm(ILog logger, AddFilterContent editClip)
            : base(logger, editClip)
        {
            _filterContent = editClip;
            TitleKey = "PropertyEdit_Effect_Property";
            this.DisplayName = _filterContent.RawModel.DisplayName;
            ElementType = TimeLineItemType.Effect;
        }
        #endregion

        #region 参数
        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        #endregion

        public override object EditContainer
        {
            get { return new EffectPropertyEditView { DataContext = this };; }
        }

        /// <summary>
        /// Leaves every value as it was read at construction, so passing a different clip does not
        /// refresh the name.
        /// </summary>
        public override void UpdatePropertyValue(object editClip)
        {
        }

      
    }
}
