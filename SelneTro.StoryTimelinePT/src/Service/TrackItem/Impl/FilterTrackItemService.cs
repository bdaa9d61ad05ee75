/*
 * Sends filter track item edits to the bridge: applying a filter material to every clip or to
 * chosen clips, batch and drag adds, moves and trims. Each method builds a RequestEntity for a
 * PTProject route, sends it through Entry.Instance.CallApi, and logs before and after. Exceptions
 * are caught and logged, so callers never learn of a failure. ApplyToAll and the track edits pause
 * playback first through the ServiceFactory singleton, while ApplyToSelected sends its request
 * without pausing.
 */
using Newtonsoft.Json;
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    ///滤镜轨道部service
    /// </summary>
    public class FilterTrackItemService : TrackItemBaseService<FilterTrackItemModel>, IFilterTrackItemService
    {
        /// <summary>
        /// Fetched once per instance, at construction, from the current WPF application's
        /// GetService.
        /// </summary>
        private readonly SelneTro.LogFactory.ITF.ILog _logger = System.Windows.Application.Current.GetService<SelneTro.LogFactory.ITF.ILog>();

        /// <summary>
        /// Sends only the material and passes no clip ids, so the receiver of the FilterApplyToAll
        /// route decides which clips count as all.
        /// </summary>
        void IFilterTrackItemService.ApplyToAll(MaterialModel materialModel)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"effect apply to all begin:{JsonConvert.SerializeObject(materialModel)}");
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.FilterApplyToAll",
                    Data = new FilterApplyToAllEntity
                    {
                        Material = materialModel
                    }
                };
                // The response is not checked, and success is assumed whenever CallApi returns
                // without throwing.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"effect apply to all finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"effect apply to all begin err", exception);
            }
        }

        /// <summary>
        /// Applies the material to the given clip ids without pausing playback first, unlike
        /// ApplyToAll.
        /// </summary>
        void IFilterTrackItemService.ApplyToSelected(IList<string> clipIdList, MaterialModel materialModel)
        {
            try
            {
                _logger.Log(LogType.INFO, $"filter apply to selected track item begin:{JsonConvert.SerializeObject(clipIdList)} {JsonConvert.SerializeObject(materialModel)}");
                // ToList copies the ids into a new list. A null clipIdList throws
                // ArgumentNullException there, which the catch logs, and nothing is sent.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.FilterApplyToSelected",
                    Data = new FilterApplyToSelectedEntity
                    {
                        Material = materialModel,
                        ClipIds = clipIdList.ToList()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"filter apply to selected track item finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"filter apply to selected track item err", exception);
            }
        }

        /// <summary>
        /// 批量添加轨道部
        /// </summary>
        /// <param name="batchAddEffectTrackItemDto"></param>
        void IFilterTrackItemService.BatchAdd(BatchAddFilterTrackItemDto batchAddEffectTrackItemDto)
        {
            try
            {
                // The pause comes before the DTO is serialized or converted, so it still takes
                // effect if a later step throws.
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                _logger.Log(LogType.INFO, $"filter track item batch add begin:{JsonConvert.SerializeObject(batchAddEffectTrackItemDto)}");
                // Filter material fills only the Filter slot, through
                // ConvertToFilterMaterialAddEntity. DragAdd is left at its default, which marks
                // this request apart from DragAdd's request on the shared route.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        Filter = batchAddEffectTrackItemDto.ConvertToFilterMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"filter track item batch add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"filter track item batch add err", exception);
            }
        }

        /// <summary>
        /// 拖拽添加轨道部
        /// </summary>
        /// <param name="dragAddEffectTrackItemDto"></param>
        void IFilterTrackItemService.DragAdd(DragAddFilterTrackItemDto dragAddEffectTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"filter track item drag add begin:{JsonConvert.SerializeObject(dragAddEffectTrackItemDto)}");
                // Uses the same material-add route as BatchAdd, with DragAdd = true added.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        DragAdd = true,
                        Filter = dragAddEffectTrackItemDto.ConvertToFilterMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"filter track item drag add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"filter track item drag add err", exception);
            }
        }

        /// <summary>
        /// 移动轨道项
        /// </summary>
        /// <param name="moveEffectTrackItemDto"></param>
        void IFilterTrackItemService.Move(MoveFilterTrackItemDto moveEffectTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"filter track item move begin:{JsonConvert.SerializeObject(moveEffectTrackItemDto)}");
                // Filters move through their own route, and the ConvertToClipMoveEntity result is
                // sent directly, not wrapped in MaterialsAddEntity.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MoveTrackFilter",
                    Data = moveEffectTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"filter track item move finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"filter track item move err", exception);
            }
        }

        /// <summary>
        /// 修剪轨道项
        /// </summary>
        /// <param name="videoTrackItemTrimDto"></param>
        void IFilterTrackItemService.Trim(TrimFilterTrackItemDto videoTrackItemTrimDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"filter track item trim begin:{JsonConvert.SerializeObject(videoTrackItemTrimDto)}");
                // The trim entity goes to the filter trim route. Failures from the conversion or
                // the call end in the catch below and are only logged.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TrimTrackFilter",
                    Data = videoTrackItemTrimDto.ConvertToClipTrimEntity()

                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"filter track item trim finished");
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so callers cannot tell a failed trim from
                // a successful one.
                _logger.Log(LogType.ERROR, $"filter track item trim err", exception);
            }
        }
    }
}
