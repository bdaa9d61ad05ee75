/*
 * Shows a motion clip's display name in the property panel. The constructor copies the name once
 * from the clip's raw model and sets ElementType to Motion for the base class's save event. Each
 * read of EditContainer builds a new MotionPropertyEditView bound to this instance.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;
using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class MotionPropertyEditVm : PropertyEditBase
    {
        private readonly AddFilterContent _currentClipContent;
        private string _displayName;

        /// <summary>
        /// 名称
        /// </summary>
        [Translation("PropertyEdit_Name")]
        public string Name_Name { get; private set; }

        #region Construct
        /// <summary>
        /// Unlike the clip constructor, this sets only TitleKey: there is no clip, and the display
        /// name stays null.
        /// </summary>
        public MotionPropertyEditVm() : base(null, null)
        {
            TitleKey = "PropertyEdit_Motion_Property";
        }

        public MotionPropertyEditVm(ILog logger, AddFilterContent editClip)
            : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Motion_Property";
            _currentClipContent = editClip;
            this.DisplayName = editClip.RawModel.DisplayName;
            ElementType = TimeLineItemType.Motion;
        }
        #endregion

        public override object EditContainer
        {
            get { return new MotionPropertyEditView { DataContext = this }; }
        }

        #region 参数
        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }
        #endregion

        /// <summary>
        /// Keeps the name read at construction; the clip passed in is not used.
        /// </summary>
        public override void UpdatePropertyValue(object editClip)
        {

        }
    }
}
