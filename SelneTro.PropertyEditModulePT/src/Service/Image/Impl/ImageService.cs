/*
 * Forwards image property edits to the bridge. Each method pauses the preview, logs the source and
 * destination properties as JSON, wraps them with the clip in an entity and sends that entity by
 * path through Entry.Instance.CallApi. The methods differ only in the request path and the entity
 * type, and the attach-track and main-track basic setters share one entity type. No method reads
 * the response or returns a result. Any exception is logged and swallowed, so callers cannot learn
 * whether an edit was applied.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Common;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Image;
using SelneTro.Models.OperationFlow.ProfessionalEntity.keyFrame;
using Newtonsoft.Json;
using System;

namespace SelneTro.PropertyEditModulePT.Service.Image.Impl
{
    /// <summary>
    /// The members are explicit interface implementations, so they can be reached only through an
    /// IImageService reference and not through an ImageService variable.
    /// </summary>
    public class ImageService : ServiceBase, IImageService
    {
        #region 调用接口

        /// <summary>
        /// 设置附图图片基础属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IImageService.SetAttachTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties)
        {
            // One try covers the pause, the logging and the call, so a failure at any step skips
            // the remaining steps and is only logged.
            try
            {
                // Asks the preview to pause before the edit is sent, reaching the preview service
                // through the ServiceFactory singleton.
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                // Both property sets are serialized here. If serialization throws, the catch below
                // logs it and the bridge call is skipped, though the pause has already been
                // requested.
                Logger.Log(LogType.PropertyEditor, $"set attach image track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // The path selects the handler on the other side of the bridge. This request
                // differs from SetMainTrackImageBasicProperties only in its path string.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetAttachImageBasicProperties",
                    Data = new EditImageBasicPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                // The returned ResponseEntity is discarded, so a rejected request still reaches
                // the finished log.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"set attach image track item edit basic properties finished");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller sees a normal return either
                // way.
                Logger.Log(LogType.Error, "set attach image track item edit basic properties err", ex);
            }
        }

        /// <summary>
        /// 设置图片颜色属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IImageService.SetColorProperties(AddClipContent clipContent, ImageColorPropertiesModel srcProperties, ImageColorPropertiesModel destProperties)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                Logger.Log(LogType.PropertyEditor, $"set image track item edit color properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // Same shape as the basic-property setters, but with the color entity type and the
                // color path.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetImageColorProperties",
                    Data = new EditImageColorPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                Entry.Instance.CallApi(requestEntity);
                // A finished entry only means CallApi returned without throwing; the response
                // content is never checked.
                Logger.Log(LogType.PropertyEditor, $"set image track item edit color properties finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "set image track item edit color properties err", ex);
            }
        }


        /// <summary>
        /// 设置图片自定义动画关键帧属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IImageService.SetCustomAnimationKeyFrameProperties(AddClipContent clipContent, ClipCustomAnimationKeyFramePropertyModel srcProperties, ClipCustomAnimationKeyFramePropertyModel destProperties)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                Logger.Log(LogType.PropertyEditor, $"set image track item edit custom animation key frame properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // This path and entity type are identical to those in the video keyframe setter,
                // so only the clip content distinguishes an image request from a video request.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetCustomAnimationKeyFrame",
                    Data = new EditCustomAnimationKeyFrameEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                // As in the other setters, the response is ignored and no result is returned.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"set image track item edit custom animation key frame properties finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "set image track item edit custom animation key frame properties err", ex);
            }
        }

        /// <summary>
        /// 设置媒资图片基础属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IImageService.SetMainTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                Logger.Log(LogType.PropertyEditor, $"set main image track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // Uses the same entity type as the attach-track setter; the path alone selects
                // main-track handling.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetMainImageBasicProperties",
                    Data = new EditImageBasicPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                // The response is ignored, so a rejection on the bridge side produces no log entry
                // here.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"set main image track item edit basic properties finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "set main image track item edit basic properties err", ex);
            }
        }

        #endregion
    }
}
