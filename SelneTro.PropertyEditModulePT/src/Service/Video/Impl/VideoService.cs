/*
 * Forwards video clip property edits to the bridge. Each setter pauses the preview, logs the
 * original and edited properties as JSON, packs them with the clip into an entity and sends that
 * entity by path. Responses are ignored, and exceptions are logged and swallowed, so a caller gets
 * no signal of failure.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Common;
using SelneTro.Models.OperationFlow.ProfessionalEntity.keyFrame;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Video;
using Newtonsoft.Json;
using System;

namespace SelneTro.PropertyEditModulePT.Service.Video.Impl
{
    /// <summary>
    /// The setters are explicit IVideoService implementations, so they can be reached only through
    /// the interface.
    /// </summary>
    public class VideoService : ServiceBase, IVideoService
    {
        #region 接口调用

        /// <summary>
        /// 设置视频基础属性
        /// </summary>
        /// <param name="clipContent">编辑的素材信息</param>
        /// <param name="srcProperties">原始基础属性</param>
        /// <param name="destProperties">编辑后的基础属性</param>
        void IVideoService.SetBasicProperties(AddClipContent clipContent, VideoBasicPropertiesModel srcProperties, VideoBasicPropertiesModel destProperties)
        {
            // The pause, the serialization and the call share one try, so a failure in any of them
            // stops the rest. The pause may already have been requested by the time a later step
            // fails.
            try
            {
                // The preview service comes from the ServiceFactory singleton and is paused before
                // the edit is logged or sent.
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                Logger.Log(LogType.PropertyEditor, $"save video track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // Both property sets travel together in one request, and the path string selects
                // the handler for basic video properties.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetVideoBasicProperties",
                    Data = new EditVideoBasicPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                // The ResponseEntity is discarded, so a rejected edit still logs as finished.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"save video track item edit basic properties finished");
            }
            catch (Exception ex)
            {
                // Logged only; the exception does not propagate.
                Logger.Log(LogType.Error, "save video track item edit basic properties err", ex);
            }
        }

        /// <summary>
        /// 设置视频色彩属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IVideoService.SetColorProperties(AddClipContent clipContent, VideoColorPropertiesModel srcProperties, VideoColorPropertiesModel destProperties)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();

                Logger.Log(LogType.PropertyEditor, $"save video track item edit color properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // Same flow as SetBasicProperties, differing only in the color entity type and the
                // color path.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetVideoColorProperties",
                    Data = new EditVideoColorPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                // The response is not checked, so the finished log does not show that the bridge
                // applied the change.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"save video track item edit color properties finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "save video track item edit color properties err", ex);
            }
        }

        /// <summary>
        /// 设置视频自定义动画关键帧属性
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="srcProperties"></param>
        /// <param name="destProperties"></param>
        void IVideoService.SetCustomAnimationKeyFrameProperties(AddClipContent clipContent, ClipCustomAnimationKeyFramePropertyModel srcProperties, ClipCustomAnimationKeyFramePropertyModel destProperties)
        {
            try
            {
                // Keyframe edits also pause playback first, like the basic and color setters.
                SingletonBase<ServiceFactory>.Instance.PreviewService.Pause();
                Logger.Log(LogType.PropertyEditor, $"set video track item edit custom animation key frame properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");
                // The path and entity type match the image keyframe setter exactly, so only the
                // clip content differs between an image request and a video request.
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
                // As in the other setters, no result is read from the call.
                Entry.Instance.CallApi(requestEntity);
                Logger.Log(LogType.PropertyEditor, $"set video track item edit custom animation key frame properties finished");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "set video track item edit custom key frame animation properties err", ex);
            }
        }

        #endregion
    }
}
