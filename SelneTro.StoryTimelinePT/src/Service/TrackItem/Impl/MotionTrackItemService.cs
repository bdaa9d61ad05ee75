/*
 * Sends motion effect edits to the engine. Batch and drag adds go through
 * PTProject.MaterialAddFromMaterial with only the Motion slot of MaterialsAddEntity filled, while
 * move and trim use their own track-motion paths. Each explicit IMotionTrackItemService method
 * pauses the shared player, logs the DTO as JSON, builds a RequestEntity, calls
 * Entry.Instance.CallApi and logs completion. Any exception is logged as an error and not
 * rethrown, so the caller returns normally either way.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// The methods are explicit interface implementations, reachable only through an
    /// IMotionTrackItemService reference.
    /// </summary>
    public class MotionTrackItemService : TrackItemBaseService<MotionTrackItemModel>, IMotionTrackItemService
    {
        #region private property

        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);

        #endregion

        #region public method

        /// <summary>
        /// Uses ConvertToEffectMaterialAddEntity and fills Motion, not Media. The path is the one
        /// the media, image and material adds also use; only the filled slot and the DragAdd flag
        /// differ between them.
        /// </summary>
        void IMotionTrackItemService.BatchAdd(Dtos.TrackItem.Motion.BatchAddMotionTrackItemDto batchAddMotionTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "motion track item batch add begin:" + JsonConvert.SerializeObject(batchAddMotionTrackItemDto), null);
                //pt规则：批量添加动效素材
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity() { Motion = batchAddMotionTrackItemDto.ConvertToEffectMaterialAddEntity() }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"motion track item batch add finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"motion track item batch add err", ex);
            }
        }

        /// <summary>
        /// Identical to BatchAdd except for DragAdd = true and the drag DTO type.
        /// </summary>
        void IMotionTrackItemService.DragAdd(Dtos.TrackItem.Motion.DragAddMotionTrackItemDto dragAddMotionTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "motion track item drag add begin:" + JsonConvert.SerializeObject(dragAddMotionTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity()
                    {
                        DragAdd = true,
                        Motion = dragAddMotionTrackItemDto.ConvertToEffectMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"motion track item drag add finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"motion track item drag add err", ex);
            }
        }

        /// <summary>
        /// Move and trim go to motion-specific paths, MoveTrackMotion and TrimTrackMotion, rather
        /// than the media paths used for images. The DTOs still convert through methods named
        /// ConvertToClipMoveEntity and ConvertToClipTrimEntity.
        /// </summary>
        void IMotionTrackItemService.Move(Dtos.TrackItem.Motion.MoveMotionTrackItemDto moveMotionTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "motion track item move begin:" + JsonConvert.SerializeObject(moveMotionTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MoveTrackMotion",
                    Data = moveMotionTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"motion track item move finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"motion track item move err", ex);
            }
        }

        /// <summary>
        /// Sent to PTProject.TrimTrackMotion after the player is paused, the same order every
        /// method here keeps.
        /// </summary>
        void IMotionTrackItemService.Trim(Dtos.TrackItem.Motion.TrimMotionTrackItemDto trimMotionTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "motion track item trim begin:" + JsonConvert.SerializeObject(trimMotionTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.TrimTrackMotion",
                    Data = trimMotionTrackItemDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"motion track item trim finished", null);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Nothing here retries or undoes a partly
                // applied request, so the outcome is whatever CallApi reached before it threw.
                _logger.Log(LogType.Error, $"motion track item trim err", ex);
            }
        }

        #endregion
    }
}
