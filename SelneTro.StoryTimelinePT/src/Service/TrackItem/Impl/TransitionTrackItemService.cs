/*
 * Sends transition edits on the story timeline to the bridge entry point. These cover adding
 * transitions, applying one transition material to all clips or to a chosen set of clips, moving
 * transitions and removing them. Each method pauses the player, logs its arguments as JSON, wraps
 * them in a RequestEntity whose Path names the operation, calls Entry.Instance.CallApi and logs
 * completion. Any exception is caught and logged, and the method returns normally, so callers
 * cannot tell success from failure. The logger is the only state shared between calls.
 */
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service.TrackItem;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    public class TransitionTrackItemService : TrackItemBaseService<TransitionTrackItemModel>, ITransitionTrackItemService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(System.Windows.Application.Current);

        /// <summary>
        /// No clip ids are passed, unlike ApplyToSelected; the request carries the material alone,
        /// wrapped in a TransitionApplyToAllEntity.
        /// </summary>
        void ITransitionTrackItemService.ApplyToAll(SelneTro.Models.MaterialModel materialModel)
        {
            try
            {
                // Pausing happens before anything that can throw, so it takes effect even when the
                // request is never sent.
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition apply to all begin:{JsonConvert.SerializeObject(materialModel)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TransitionApplyToAll",
                    Data = new SelneTro.Models.OperationFlow.ProfessionalEntity.Transition.TransitionApplyToAllEntity
                    {
                        Material = materialModel
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition apply to all finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"transition apply to all begin err", ex);
            }
        }

        /// <summary>
        /// Sends one transition material together with the ids of the clips it should be applied
        /// to.
        /// </summary>
        void ITransitionTrackItemService.ApplyToSelected(IList<string> clipIdList, SelneTro.Models.MaterialModel materialModel)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition apply to selected track item begin:{JsonConvert.SerializeObject(clipIdList)} {JsonConvert.SerializeObject(materialModel)}");

                // ToList copies the ids into a new List, so later changes to the caller's list do
                // not alter this request. A null list is logged as null above, then ToList throws
                // ArgumentNullException, which the catch logs, and no request is sent.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TransitionApplyToSelected",
                    Data = new SelneTro.Models.OperationFlow.ProfessionalEntity.Transition.TransitionApplyToSelectedEntity
                    {
                        Material = materialModel,
                        ClipIds = clipIdList.ToList()
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition apply to selected track item finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"transition apply to selected track item err", ex);
            }
        }

        /// <summary>
        /// Transition entries go in the Trans slot of the shared MaterialsAddEntity, converted with
        /// ConvertToTransMaterialAddEntity rather than the ConvertToMaterialAddEntity used by text
        /// and video.
        /// </summary>
        void ITransitionTrackItemService.BatchAdd(BatchAddTransitionTrackItemDto batchAddTransitionTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition track item batch add begin:{JsonConvert.SerializeObject(batchAddTransitionTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity
                    {
                        Trans = batchAddTransitionTrackItemDto.ConvertToTransMaterialAddEntity()
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition track item batch add finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"transition track item batch add err", ex);
            }
        }

        /// <summary>
        /// Identical to BatchAdd apart from DragAdd = true on the entity.
        /// </summary>
        void ITransitionTrackItemService.DragAdd(DragAddTransitionTrackItemDto dragAddTransitionTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition track item drag add begin:{JsonConvert.SerializeObject(dragAddTransitionTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity
                    {
                        DragAdd = true,
                        Trans = dragAddTransitionTrackItemDto.ConvertToTransMaterialAddEntity()
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition track item drag add finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"transition track item drag add err", ex);
            }
        }

        /// <summary>
        /// Uses its own ConvertToMoveTransitionEntity and the TransitionMove path, not the clip
        /// move entity that text and video moves send.
        /// </summary>
        void ITransitionTrackItemService.Move(MoveTransitionTrackItemDto moveTransitionTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition track item move begin:{JsonConvert.SerializeObject(moveTransitionTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TransitionMove",
                    Data = moveTransitionTrackItemDto.ConvertToMoveTransitionEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition track item move finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"transition track item move err", ex);
            }
        }

        /// <summary>
        /// Removes several transitions in one BatchDelete request whose Data is a list of delete
        /// entities, one per DTO, kept in input order.
        /// </summary>
        void ITransitionTrackItemService.Remove(IList<RemoveTransitionTrackItemDto> removeTransitionTrackItemDtos)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"transition track item remove begin:{JsonConvert.SerializeObject(removeTransitionTrackItemDtos)}");

                // Select followed by ToList runs every conversion before CallApi, so if any single
                // DTO fails to convert, the whole batch is dropped and the error is logged. An
                // empty input sends an empty list, and a null input throws inside Select and is
                // caught below.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.BatchDelete",
                    Data = removeTransitionTrackItemDtos.Select(s => s.ConvertToDeleteClipEntity()).ToList()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"transition track item remove finished");
            }
            catch (Exception ex)
            {
                // Errors from any element end up here, and the log does not say which DTO failed.
                _logger.Log(LogType.Error, $"transition track item remove err", ex);
            }
        }
    }


}
