/*
 * Turns image clip edits on the timeline into engine requests: adding images in a batch or by
 * drag, moving and trimming them on the main track or on other tracks, and setting basic
 * properties of main-track or attached images. Every method runs the same steps in the same order.
 * It pauses the shared player from ServiceFactory and logs the incoming data as JSON. It then
 * builds a RequestEntity whose Path names the engine operation and whose Data comes from the DTO's
 * conversion method, passes it to Entry.Instance.CallApi and logs completion. Any exception in
 * these steps is logged as an error and not rethrown, so callers see a normal return either way.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Image;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// Every method here is an explicit IImageTrackItemService implementation, so it can be called
    /// only through an interface reference, not through a variable typed as ImageTrackItemService.
    /// </summary>
    public class ImageTrackItemService : TrackItemBaseService<ImageTrackItemModel>, IImageTrackItemService
    {
        #region private property

        /// <summary>
        /// The logger is resolved from Application.Current when an instance is constructed. It is
        /// the only state the class keeps, so the methods share nothing else between calls.
        /// </summary>
        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);

        #endregion

        #region public method

        /// <summary>
        /// Only the Media slot of MaterialsAddEntity is filled and DragAdd keeps its default. That
        /// flag is the only difference from DragAdd, which sends to the same path.
        /// </summary>
        void IImageTrackItemService.BatchAdd(Dtos.TrackItem.Image.BatchAddImageTrackItemDto batchAddImageTrackItemDto)
        {
            // Serializing the DTO for the log happens inside the try, so if serialization throws,
            // the call ends with an error log before any request is built or sent.
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "image track item batch add begin:" + JsonConvert.SerializeObject(batchAddImageTrackItemDto), null);
                //pt规则：批量添加媒体素材
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity() { Media = batchAddImageTrackItemDto.ConvertToMaterialAddEntity() }
                };
                // The request is sent only after the player has been paused. The "finished" log
                // that follows means only that CallApi did not throw.
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"image track item batch add finished", null);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method returns normally, so a
                // caller cannot tell a failed add from a successful one.
                _logger.Log(LogType.Error, $"image track item batch add err", ex);
            }
        }

        /// <summary>
        /// Sends clipContent, srcProperties and destProperties together in one
        /// EditImageBasicPropertiesEntity. This method and SetMainTrackImageBasicProperties differ
        /// only in the Path and the log text, so a change to the payload has to be made in both.
        /// </summary>
        void IImageTrackItemService.SetAttachTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                // Only the two property models are written to the log, and clipContent is not, so
                // this log line alone does not identify which clip was edited.
                _logger.Log(LogType.Info, $"set attach image track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}", null);
                var request = new RequestEntity
                {
                    Path = "PTProject.SetAttachImageBasicProperties",
                    Data = new EditImageBasicPropertiesEntity()
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, "set attach image track item edit basic properties finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, "set attach image track item edit basic properties err", ex);
            }
        }

        /// <summary>
        /// Same payload as SetAttachTrackImageBasicProperties, but routed to
        /// PTProject.SetMainImageBasicProperties. Calling the wrong one of the two sends identical
        /// data to the other path.
        /// </summary>
        void IImageTrackItemService.SetMainTrackImageBasicProperties(AddClipContent clipContent, ImageBasicPropertiesModel srcProperties, ImageBasicPropertiesModel destProperties)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"set main image track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}", null);
                var request = new RequestEntity
                {
                    Path = "PTProject.SetMainImageBasicProperties",
                    Data = new EditImageBasicPropertiesEntity()
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, "set main image track item edit basic properties finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, "set main image track item edit basic properties err", ex);
            }
        }

        /// <summary>
        /// Sets DragAdd = true with only Media filled. The media entity comes from the DTO's
        /// ConvertTMaterialAddEntity rather than the ConvertToMaterialAddEntity that BatchAdd uses.
        /// </summary>
        void IImageTrackItemService.DragAdd(Dtos.TrackItem.Image.DragAddImageTrackItemDto dragAddImageTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "image track item drag add begin:" + JsonConvert.SerializeObject(dragAddImageTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity()
                    {
                        DragAdd = true,
                        Media = dragAddImageTrackItemDto.ConvertTMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"image track item drag add finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"image track item drag add err", ex);
            }
        }

        /// <summary>
        /// MainMove and Move both send the output of ConvertToClipMoveEntity. They differ only in
        /// the path, MoveMainTrackMedia versus MediaMove, so the caller picks main-track handling
        /// by which method it calls.
        /// </summary>
        void IImageTrackItemService.MainMove(Dtos.TrackItem.Image.MainMoveImageTrackItemDto mainMoveImageTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "main image track item move begin:" + JsonConvert.SerializeObject(mainMoveImageTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MoveMainTrackMedia",
                    Data = mainMoveImageTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"main image track item move finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main image track item move err", ex);
            }
        }

        /// <summary>
        /// Trim counterpart of MainMove: it uses the same ConvertToClipTrimEntity conversion as
        /// Trim but sends to PTProject.TrimMainTrackMedia.
        /// </summary>
        void IImageTrackItemService.MainTrim(Dtos.TrackItem.Image.MainTrimImageTrackItemDto mainTrimImageTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "main image track item trim begin:" + JsonConvert.SerializeObject(mainTrimImageTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.TrimMainTrackMedia",
                    Data = mainTrimImageTrackItemDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"main image track item trim finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main image track item trim err", ex);
            }
        }

        /// <summary>
        /// Move for items off the main track, sent to PTProject.MediaMove with the same entity
        /// shape as MainMove.
        /// </summary>
        void IImageTrackItemService.Move(Dtos.TrackItem.Image.MoveImageTrackItemDto moveImageTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "image track item move begin:" + JsonConvert.SerializeObject(moveImageTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MediaMove",
                    Data = moveImageTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"image track item move finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"image track item move err", ex);
            }
        }

        /// <summary>
        /// Trim for items off the main track, sent to PTProject.MediaTrim. As in every method here,
        /// a failing conversion is caught and only logged.
        /// </summary>
        void IImageTrackItemService.Trim(Dtos.TrackItem.Image.TrimImageTrackItemDto trimImageTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "image track item trim begin:" + JsonConvert.SerializeObject(trimImageTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MediaTrim",
                    Data = trimImageTrackItemDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"image track item trim finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"image track item trim err", ex);
            }
        }

        #endregion
    }
}
