/*
 * Sends video track item edits on the story timeline to the bridge entry point. These cover adding
 * media, moving and trimming on ordinary and main tracks, and changing speed, mute, reverse and
 * basic properties; one query asks whether speed can be set. Every command method pauses the
 * player, logs its input as JSON, builds a RequestEntity from a Path and a converted DTO, calls
 * Entry.Instance.CallApi and logs completion, and any exception is logged and swallowed.
 * CanSetSpeed is the one method that reads the response and returns a value, and it does not pause
 * the player. Calls are independent, and only the logger is shared.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service.TrackItem;
using Newtonsoft.Json;
using System;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    public class VideoTrackItemService : TrackItemBaseService<VideoTrackItemModel>, IVideoTrackItemService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILog _logger = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(System.Windows.Application.Current);

        /// <summary>
        /// Media entries go in the Media slot of MaterialsAddEntity and are sent to the same
        /// MaterialAddFromMaterial path that text and transition adds use.
        /// </summary>
        void IVideoTrackItemService.BatchAdd(BatchAddVideoTrackItemDto batchAddVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item batch add begin:{JsonConvert.SerializeObject(batchAddVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity
                    {
                        Media = batchAddVideoTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };

                // The response is ignored, so failures show up only as exceptions, which the catch
                // logs.
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item batch add finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item batch add err", ex);
            }
        }

        /// <summary>
        /// Asks the bridge whether speed can be set for the clip described by the DTO. Unlike every
        /// other method here, it does not pause the player first.
        /// </summary>
        bool IVideoTrackItemService.CanSetSpeed(CanSpeedVideoTrackItemDto canSpeedVideoTrackItemDto)
        {
            try
            {
                _logger.Log(LogType.Info, $"video track item get can set speed begin:{JsonConvert.SerializeObject(canSpeedVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.CanSpeed",
                    Data = canSpeedVideoTrackItemDto.ConvertToCanSpeedEntity()
                };

                // The response is kept here, unlike in the command methods, because its Data
                // carries the answer.
                ResponseEntity responseEntity = Entry.Instance.CallApi(requestEntity);

                if (responseEntity.IsSuccess())
                {
                    // Data is unboxed straight to bool. If Data is null this throws
                    // NullReferenceException, and if it holds another type it throws
                    // InvalidCastException; both land in the catch below, which returns false.
                    return (bool)responseEntity.Data;
                }

                _logger.Log(LogType.Info, $"video track item batch add finished");

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the cast above, makes the answer false.
                _logger.Log(LogType.Error, $"video track item batch add err", ex);

                return false;
            }
        }

        /// <summary>
        /// Same as BatchAdd, with DragAdd = true as the only difference in the payload.
        /// </summary>
        void IVideoTrackItemService.DragAdd(DragAddVideoTrackItemDto dragAddVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item drag add begin:{JsonConvert.SerializeObject(dragAddVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity()
                    {
                        DragAdd = true,
                        Media = dragAddVideoTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item drag add finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item drag add err", ex);
            }
        }

        /// <summary>
        /// Main track moves have their own DTO type and the MoveMainTrackMedia path, while Move
        /// sends MoveVideoTrackItemDto to MediaMove.
        /// </summary>
        void IVideoTrackItemService.MainMove(MainMoveVideoTrackItemDto mainMoveVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"main video track item move begin:{JsonConvert.SerializeObject(mainMoveVideoTrackItemDto)}");

                // The DTO converts itself to a clip move entity, and this method adds only the
                // Path.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MoveMainTrackMedia",
                    Data = mainMoveVideoTrackItemDto.ConvertToClipMoveEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"main video track item  move finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main video track item move err", ex);
            }
        }

        /// <summary>
        /// Main track trims likewise have their own DTO and the TrimMainTrackMedia path, separate
        /// from Trim and MediaTrim.
        /// </summary>
        void IVideoTrackItemService.MainTrim(MainTrimVideoTrackItemDto mainTrimVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"main video track item  trim begin:{JsonConvert.SerializeObject(mainTrimVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TrimMainTrackMedia",
                    Data = mainTrimVideoTrackItemDto.ConvertToClipTrimEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"main video track item main trim finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"main video track item main trim err", ex);
            }
        }

        /// <summary>
        /// Sends the converted move entity to MediaMove, following the same pause, log, call and
        /// log sequence.
        /// </summary>
        void IVideoTrackItemService.Move(MoveVideoTrackItemDto moveVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item move begin:{JsonConvert.SerializeObject(moveVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MediaMove",
                    Data = moveVideoTrackItemDto.ConvertToClipMoveEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item move finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item move err", ex);
            }
        }

        /// <summary>
        /// Takes the models directly rather than a DTO. It sends the clip content together with
        /// both property sets, so the request carries srcProperties and destProperties side by
        /// side.
        /// </summary>
        void IVideoTrackItemService.SetBasicProperties(SelneTro.Models.JsonModels.AddClipContent clipContent, SelneTro.Models.Model.PropertyEditModel.Video.VideoBasicPropertiesModel srcProperties, SelneTro.Models.Model.PropertyEditModel.Video.VideoBasicPropertiesModel destProperties)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                // Only the two property models are serialized into the log; clipContent is not.
                _logger.Log(LogType.Info, $"save video track item edit basic properties begin,src properties：{JsonConvert.SerializeObject(srcProperties)} dest properties：{JsonConvert.SerializeObject(destProperties)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetVideoBasicProperties",
                    Data = new SelneTro.Models.OperationFlow.ProfessionalEntity.Video.EditVideoBasicPropertiesEntity
                    {
                        ClipContent = clipContent,
                        SrcProperties = srcProperties,
                        DestProperties = destProperties
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"save video track item edit basic properties finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"save video track item edit basic properties err", ex);
            }
        }

        /// <summary>
        /// The mute state comes from the DTO through ConvertToClipMuteEntity and goes to
        /// SetMediaMute.
        /// </summary>
        void IVideoTrackItemService.SetMute(SetMuteVideoTrackItemDto setMuteVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item set mute begin:{JsonConvert.SerializeObject(setMuteVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetMediaMute",
                    Data = setMuteVideoTrackItemDto.ConvertToClipMuteEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item set mute finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item set mute err", ex);
            }
        }

        /// <summary>
        /// Reverse follows the same command sequence, using ConvertToClipReverseEditEntity and the
        /// SetMediaReverse path.
        /// </summary>
        void IVideoTrackItemService.SetReverse(ReverseVideoTrackItemDto reverseVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item move begin:{JsonConvert.SerializeObject(reverseVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetMediaReverse",
                    Data = reverseVideoTrackItemDto.ConvertToClipReverseEditEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item move finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item move err", ex);
            }
        }

        /// <summary>
        /// Sends ConvertToClipSpeedEditEntity to SetMediaSpeed. This method does not call
        /// CanSetSpeed itself.
        /// </summary>
        void IVideoTrackItemService.SetSpeed(SpeedVideoTrackItemDto speedVideoTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item set speed begin data:{JsonConvert.SerializeObject(speedVideoTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetMediaSpeed",
                    Data = speedVideoTrackItemDto.ConvertToClipSpeedEditEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item set speed finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item set speed err", ex);
            }
        }

        /// <summary>
        /// The ordinary trim, counterpart to MainTrim: ConvertToClipTrimEntity is sent to
        /// MediaTrim.
        /// </summary>
        void IVideoTrackItemService.Trim(TrimVideoTrackItemDto videoTrackItemTrimDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item trim begin:{JsonConvert.SerializeObject(videoTrackItemTrimDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MediaTrim",
                    Data = videoTrackItemTrimDto.ConvertToClipTrimEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item trim finished");
            }
            catch (Exception ex)
            {
                // As in the other methods, the error is logged and the method returns, leaving the
                // caller with no failure signal.
                _logger.Log(LogType.Error, $"video track item trim err", ex);
            }
        }
    }


}
