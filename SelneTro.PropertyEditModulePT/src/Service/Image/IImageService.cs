/*
 * Declares four setters that each take a clip plus a source and a destination model of the same
 * type. They cover basic image properties, with separate methods for main-track and attach-track
 * clips, color properties, and custom-animation keyframe properties.
 */
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;

namespace SelneTro.PropertyEditModulePT.Service.Image
{
    public interface IImageService
    {
        void SetMainTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties,
            ImageBasicPropertiesModel destProperties);

        void SetAttachTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties,
            ImageBasicPropertiesModel destProperties);

        void SetColorProperties(AddClipContent clipContent, ImageColorPropertiesModel srcProperties,
            ImageColorPropertiesModel destProperties);

        void SetCustomAnimationKeyFrameProperties(AddClipContent clipContent,
            ClipCustomAnimationKeyFramePropertyModel srcProperties,
            ClipCustomAnimationKeyFramePropertyModel destProperties);
    }
}
