/*
 * Groups three image sub-editors built on the same clip and logger and exposes them as a
 * collection the view picks from through CurrentEditProperty, with the basic editor selected
 * first. A new clip is forwarded to every sub-editor in turn. This class sets no OldValue or
 * NewValue itself.
 */
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EnumType;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;

using System.Collections.ObjectModel;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    /// <summary>
    /// Holds three image sub-editors, basic, colour and custom animation, between which the view
    /// switches.
    /// </summary>
    public class ImagePropertyEditVm : PropertyEditBase
    {
        private readonly ImageBasicEditVm _imageBasicEditVm;
        private readonly ImageColorEditVm _imageColorEditVm;
        private readonly ImageCustomAnimationEditVm _imageCustomAnimationEditVm;
        private PropertyEditBase _currentEditProperty;

        public ImagePropertyEditVm(AddClipContent clipContent, ILog logger) : base(logger, clipContent)
        {
            TitleKey = "PropertyEdit_Image_Property";
            // Each sub-editor gets the same clip and logger as this container.
            _imageBasicEditVm = new ImageBasicEditVm(logger, clipContent);
            _imageColorEditVm = new ImageColorEditVm(logger, clipContent);
            _imageCustomAnimationEditVm = new ImageCustomAnimationEditVm(logger, clipContent);
            ImageEditProperties = new ObservableCollection<PropertyEditBase>
            {
                _imageBasicEditVm,
                _imageColorEditVm
            };
            // The custom animation editor is added after the initializer, so the order is basic,
            // colour, custom animation; the First call below depends on basic staying first.
            ImageEditProperties.Add(_imageCustomAnimationEditVm);

            // The basic editor is selected first.
            CurrentEditProperty = ImageEditProperties.First();
            ElementType = TimeLineItemType.Image;
        }

        public ObservableCollection<PropertyEditBase> ImageEditProperties { get; }

        public PropertyEditBase CurrentEditProperty
        {
            get => _currentEditProperty;
            // Change notification goes through SetProperty, so the view sees which sub-editor is
            // current.
            set => SetProperty(ref _currentEditProperty, value);
        }


        public override object EditContainer
        {
            // Each read creates a new view bound to this same instance.
            get { return new ImagePropertyEditView { DataContext = this }; }
        }

        public override void UpdatePropertyValue(object editClip)
        {
            // Any argument that is not an AddClipContent is ignored and no sub-editor is
            // refreshed.
            if (editClip is AddClipContent timeLineItemContent)
            {
                // All three are refreshed, not only the current one, so switching sub-editors
                // later still shows the new clip's values.
                _imageBasicEditVm.UpdatePropertyValue(timeLineItemContent);
                _imageColorEditVm.UpdatePropertyValue(timeLineItemContent);
                _imageCustomAnimationEditVm.UpdatePropertyValue(timeLineItemContent);
            }
        }
    }
}
