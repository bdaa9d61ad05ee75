/*
 * Declares three setters that each take a clip plus a source and a destination model of one type,
 * covering basic video, color and custom-animation keyframe properties. Unlike the image service,
 * basic properties have no main-track and attach-track split.
 */
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;

namespace SelneTro.PropertyEditModulePT.Service.Video
{
    public interface IVideoService
    {
        void SetBasicProperties(AddClipContent clipContent, VideoBasicPropertiesModel srcProperties,
            VideoBasicPropertiesModel destProperties);

        void SetColorProperties(AddClipContent clipContent, VideoColorPropertiesModel srcProperties,
            VideoColorPropertiesModel destProperties);


        void SetCustomAnimationKeyFrameProperties(AddClipContent clipContent,
            ClipCustomAnimationKeyFramePropertyModel srcProperties,
            ClipCustomAnimationKeyFramePropertyModel destProperties);
    }
}
