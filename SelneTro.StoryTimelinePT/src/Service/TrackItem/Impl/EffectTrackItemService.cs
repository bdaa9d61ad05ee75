/*
 * Sends effect track item edits to the bridge: applying an effect material to chosen clips, batch
 * and drag adds, moves and trims. Each method builds a RequestEntity with a PTProject route and a
 * converted payload, sends it through Entry.Instance.CallApi, and logs the start and finish.
 * Exceptions are caught and logged, so callers get no failure signal. Every method except
 * ApplyToSelected pauses playback first through the ServiceFactory singleton.
 */
using Newtonsoft.Json;
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Effect;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// 特效轨道项 service
    /// </summary>
    public class EffectTrackItemService : TrackItemBaseService<EffectTrackItemModel>, IEffectTrackItemService
    {
        /// <summary>
        /// Fetched once per instance, at construction, through the current WPF application's
        /// GetService.
        /// </summary>
        private readonly SelneTro.LogFactory.ITF.ILog _logger = System.Windows.Application.Current.GetService<SelneTro.LogFactory.ITF.ILog>();

        /// <summary>
        /// Applies one effect material to the clips whose ids are given. Unlike the other edits
        /// here, no pause precedes this request.
        /// </summary>
        void IEffectTrackItemService.ApplyToSelected(IList<string> clipIdList, MaterialModel materialModel)
        {
            try
            {
                _logger.Log(LogType.INFO, $"effect apply to selected track item begin:{JsonConvert.SerializeObject(clipIdList)} {JsonConvert.SerializeObject(materialModel)}");
                // ToList copies the ids into a new list for the entity. A null clipIdList makes
                // ToList throw ArgumentNullException, which the catch logs, and nothing is sent.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.EffectApplyToSelected",
                    Data = new EffectApplyToSelectedEntity
                    {
                        Material = materialModel,
                        ClipIds = clipIdList.ToList()
                    }
                };
                // The response is discarded. The finished log entry only means that CallApi
                // returned without throwing.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect apply to selected track item finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect apply to selected track item err", exception);
            }
        }

        /// <summary>
        /// 批量添加轨道部
        /// </summary>
        /// <param name="batchAddEffectTrackItemDto"></param>
        void IEffectTrackItemService.BatchAdd(BatchAddEffectTrackItemDto batchAddEffectTrackItemDto)
        {
            try
            {
                // The pause comes first and sits inside the try, so it happens even if conversion
                // or the call throws later.
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                _logger.Log(LogType.INFO, $"effect track item batch add begin:{JsonConvert.SerializeObject(batchAddEffectTrackItemDto)}");
                // Only the Effect slot of MaterialsAddEntity is filled, built by
                // ConvertToEffectMaterialAddEntity. DragAdd stays at its default, which is what
                // separates a batch add from DragAdd on this shared route.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        Effect = batchAddEffectTrackItemDto.ConvertToEffectMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect track item batch add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect track item batch add err", exception);
            }
        }

        /// <summary>
        /// 拖拽添加轨道部
        /// </summary>
        /// <param name="dragAddEffectTrackItemDto"></param>
        void IEffectTrackItemService.DragAdd(DragAddEffectTrackItemDto dragAddEffectTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"effect track item drag add begin:{JsonConvert.SerializeObject(dragAddEffectTrackItemDto)}");
                // Identical to BatchAdd except that DragAdd = true is set on the same material-add
                // route.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        DragAdd = true,
                        Effect = dragAddEffectTrackItemDto.ConvertToEffectMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect track item drag add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect track item drag add err", exception);
            }
        }

        /// <summary>
        /// 移动轨道项
        /// </summary>
        /// <param name="moveEffectTrackItemDto"></param>
        void IEffectTrackItemService.Move(MoveEffectTrackItemDto moveEffectTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"effect track item move begin:{JsonConvert.SerializeObject(moveEffectTrackItemDto)}");
                // Effects move through their own route, and the ConvertToClipMoveEntity result is
                // sent directly rather than through MaterialsAddEntity.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MoveTrackEffect",
                    Data = moveEffectTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect track item move finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect track item move err", exception);
            }
        }

        /// <summary>
        /// 修剪轨道项
        /// </summary>
        /// <param name="videoTrackItemTrimDto"></param>
        void IEffectTrackItemService.Trim(TrimEffectTrackItemDto videoTrackItemTrimDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"effect track item trim begin:{JsonConvert.SerializeObject(videoTrackItemTrimDto)}");
                // The converted trim entity goes to the effect-specific trim route. As with the
                // other edits, only an exception is treated as a failure.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TrimTrackEffect",
                    Data = videoTrackItemTrimDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect track item trim finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect track item trim err", exception);
            }
        }
    }
}
