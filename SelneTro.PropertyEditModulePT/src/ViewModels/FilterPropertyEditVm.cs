/*
 * Shows a filter clip's display name in the property panel. The constructor copies the name once
 * from the clip's raw model and sets ElementType to Filter for the base class's save event. Each
 * read of EditContainer builds a new FilterPropertyEditView bound to this instance.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;

using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class FilterPropertyEditVm : PropertyEditBase
    {
        private string _displayName;
        private readonly AddFilterContent _currentClipContent;

        /// <summary>
        /// 名称
        /// </summary>
        [Translation("PropertyEdit_Name")]
        public string Name_Name { get; private set; }

        #region Construct
        /// <summary>
        /// Creates an instance with no logger, no clip and no TitleKey.
        /// </summary>
        public FilterPropertyEditVm()
            : base(null, null)
        {
        }

        /// <summary>
        /// editClip and its RawModel must be non-null, because the display name is read through
        /// both.
        /// </summary>
        public FilterPropertyEditVm(ILog logger, AddFilterContent editClip)
            : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Filter_Property";
            _currentClipContent = editClip;
            this.DisplayName = _currentClipContent.RawModel.DisplayName;
            ElementType = TimeLineItemType.Filter;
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
            get { return new FilterPropertyEditView { DataContext = this };; }
        }

        /// <summary>
        /// Does nothing, so the name stays as it was read in the constructor even if a different
        /// clip is passed.
        /// </summary>
        public override void UpdatePropertyValue(object editClip)
        {
        }
    }
}
