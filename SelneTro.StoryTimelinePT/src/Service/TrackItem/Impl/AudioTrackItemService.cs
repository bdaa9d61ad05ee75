/*
 * Turns audio track item edits from the timeline into bridge requests: batch and drag adds, moves,
 * trims, reverse, speed changes and a query for whether speed can be set. Each edit method pauses
 * playback through the shared ServiceFactory singleton, logs the incoming DTO as JSON, converts it
 * with its own Convert method into the entity its PTProject route expects, and sends a
 * RequestEntity through Entry.Instance.CallApi. Exceptions are caught and logged inside each
 * method, so callers never see a failure. CanSetSpeed is the only method that returns a value, and
 * the only one that does not pause playback.
 */
using Newtonsoft.Json;
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.Translation;
using System;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// 音频轨道部:service
    /// </summary>
    public class AudioTrackItemService : TrackItemBaseService<AudioTrackItemModel>, IAudioTrackItemService
    {
        /// <summary>
        /// Resolved once per service instance, at construction, through the current WPF
        /// application's GetService lookup, and reused by every method below.
        /// </summary>
        private readonly SelneTro.LogFactory.ITF.ILog _logger = System.Windows.Application.Current.GetService<SelneTro.LogFactory.ITF.ILog>();

        /// <summary>
        /// 批量添加轨道部
        /// </summary>
        /// <param name="batchAddAudioTrackItemDto"></param>
        void IAudioTrackItemService.BatchAdd(BatchAddAudioTrackItemDto batchAddAudioTrackItemDto)
        {
            // Every step, the pause included, runs inside the try. A failure at any step is logged
            // and swallowed, and the caller returns normally with nothing added.
            try
            {
                // Playback is paused before the DTO is serialized or converted, so it stays paused
                // even when a later step throws.
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                _logger.Log(LogType.INFO, $"audio track item batch add begin:{JsonConvert.SerializeObject(batchAddAudioTrackItemDto)}");
                // Batch adds use the same material-add route as DragAdd. Here DragAdd is left at
                // its default and only the Audio slot of MaterialsAddEntity is filled.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        Audio = batchAddAudioTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };
                // The response is not inspected, so the finished entry below is logged whenever
                // CallApi returns without throwing.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item batch add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item batch add err", exception);
            }
        }

        /// <summary>
        /// Asks the bridge whether the described audio can take a speed change. There are three
        /// outcomes: a successful response returns its Data unboxed as bool, a non-success response
        /// returns true, and any exception returns false.
        /// </summary>
        bool IAudioTrackItemService.CanSetSpeed(CanSpeedAudioTrackItemDto canSpeedAudioTrackItemDto)
        {
            try
            {
                _logger.Log(LogType.INFO, $"audio track item get can set speed begin:{JsonConvert.SerializeObject(canSpeedAudioTrackItemDto)}");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.CanSpeed",
                    Data = canSpeedAudioTrackItemDto.ConvertToCanSpeedEntity()
                };

                ResponseEntity responseEntity = Entry.Instance.CallApi(requestEntity);
                // IsSuccess decides whether Data is used. The cast throws InvalidCastException if
                // Data is not a boxed bool, and a null response throws at IsSuccess; the catch
                // turns either into false.
                if (responseEntity.IsSuccess())
                    return (bool)responseEntity.Data;

                _logger.Log(LogType.INFO, $"audio track item batch add finished");
                // Reached only on a non-success response, which is treated as permission to set
                // the speed.
                return true;
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item batch add err", exception);
                return false;
            }
        }

        /// <summary>
        /// 拖拽添加轨道部
        /// </summary>
        /// <param name="dragAddAudioTrackItemDto"></param>
        void IAudioTrackItemService.DragAdd(DragAddAudioTrackItemDto dragAddAudioTrackItemDto)
        {
            try
            {
                // Follows the same pause, log, convert and send sequence as BatchAdd, but DragAdd
                // = true marks the add as a drag on the same material-add route.
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"audio track item drag add begin:{JsonConvert.SerializeObject(dragAddAudioTrackItemDto)}");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        DragAdd = true,
                        Audio = dragAddAudioTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item drag add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item drag add err", exception);
            }
        }

        /// <summary>
        /// 移动轨道项
        /// </summary>
        /// <param name="moveAudioTrackItemDto"></param>
        void IAudioTrackItemService.Move(MoveAudioTrackItemDto moveAudioTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"audio track item move begin:{JsonConvert.SerializeObject(moveAudioTrackItemDto)}");
                // Moves use an audio-specific route and send the ConvertToClipMoveEntity result
                // directly, not wrapped in MaterialsAddEntity.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.AudioMove",
                    Data = moveAudioTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item move finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item move err", exception);
            }
        }

        void IAudioTrackItemService.SetReverse(ReverseAudioTrackItemDto reverseAudioTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"audio track item move begin:{JsonConvert.SerializeObject(reverseAudioTrackItemDto)}");
                // The DTO becomes a clip reverse edit entity for the audio reverse route. As
                // elsewhere, the response is ignored and failures only reach the log.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetAudioReverse",
                    Data = reverseAudioTrackItemDto.ConvertToClipReverseEditEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item move finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item move err", exception);
            }
        }

        void IAudioTrackItemService.SetSpeed(SpeedAudioTrackItemDto speedAudioTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"audio track item set speed begin data:{JsonConvert.SerializeObject(speedAudioTrackItemDto)}");
                // The speed edit is sent unconditionally. Nothing here calls CanSetSpeed first, so
                // any such check is left to the caller.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.SetAudioSpeed",
                    Data = speedAudioTrackItemDto.ConvertToClipSpeedEditEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item set speed finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item set speed err", exception);
            }
        }

        /// <summary>
        /// 修剪轨道项
        /// </summary>
        /// <param name="trimAudioTrackItemDto"></param>
        void IAudioTrackItemService.Trim(TrimAudioTrackItemDto trimAudioTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"audio track item trim begin:{JsonConvert.SerializeObject(trimAudioTrackItemDto)}");
                // Trim sends the ConvertToClipTrimEntity result to the audio trim route, using the
                // same pause-first pattern.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.AudioTrim",
                    Data = trimAudioTrackItemDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"audio track item trim finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"audio track item trim err", exception);
            }
        }
    }
}
