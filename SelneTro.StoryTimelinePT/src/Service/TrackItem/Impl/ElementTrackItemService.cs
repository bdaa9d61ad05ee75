/*
 * Sends element track item edits to the bridge: batch and drag adds, moves and trims. Each method
 * pauses playback through the ServiceFactory singleton, logs the DTO as JSON, converts it into the
 * entity its PTProject route expects, and sends it with Entry.Instance.CallApi. Element adds fill
 * the Animation slot of MaterialsAddEntity, and moves and trims use the Animation routes.
 * Exceptions are caught and logged inside each method, so callers never see a failure.
 */
using Newtonsoft.Json;
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// 元素轨道部 service
    /// </summary>
    public class ElementTrackItemService :
        TrackItemBaseService<ElementTrackItemModel>,
        IElementTrackItemService
    {
        /// <summary>
        /// Looked up once per instance, at construction, through the current WPF application's
        /// GetService, and shared by every method.
        /// </summary>
        private readonly SelneTro.LogFactory.ITF.ILog _logger = System.Windows.Application.Current.GetService<SelneTro.LogFactory.ITF.ILog>();

        /// <summary>
        /// 批量添加轨道部
        /// </summary>
        /// <param name="batchAddElementTrackItemDto"></param>
        void IElementTrackItemService.BatchAdd(BatchAddElementTrackItemDto batchAddElementTrackItemDto)
        {
            // The whole sequence, pause included, sits inside the try. Any failure is logged, and
            // the method returns normally without signalling the caller.
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();

                _logger.Log(LogType.INFO, $"element track item batch add begin:{JsonConvert.SerializeObject(batchAddElementTrackItemDto)}");
                // Element material goes into the Animation slot from ConvertToMaterialAddEntity.
                // Leaving DragAdd at its default is what distinguishes this batch add from
                // DragAdd.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        Animation = batchAddElementTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };
                // The response is ignored, so the finished entry is logged whenever CallApi
                // returns without throwing.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"element track item batch add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"element track item batch add err", exception);
            }
        }

        /// <summary>
        /// 拖拽添加轨道部
        /// </summary>
        /// <param name="dragAddElementTrackItemDto"></param>
        void IElementTrackItemService.DragAdd(DragAddElementTrackItemDto dragAddElementTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"element track item drag add begin:{JsonConvert.SerializeObject(dragAddElementTrackItemDto)}");
                // Uses the same route and payload shape as BatchAdd, with DragAdd = true marking
                // an add started by a drag.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity
                    {
                        DragAdd = true,
                        Animation = dragAddElementTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"element track item drag add finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"element track item drag add err", exception);
            }
        }

        /// <summary>
        /// 移动轨道项
        /// </summary>
        /// <param name="moveElementTrackItemDto"></param>
        void IElementTrackItemService.Move(MoveElementTrackItemDto moveElementTrackItemDto)
        {
            try
            {
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"element track item move begin:{JsonConvert.SerializeObject(moveElementTrackItemDto)}");
                // Moves go to the animation move route, and the ConvertToClipMoveEntity result is
                // sent directly.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.AnimationMove",
                    Data = moveElementTrackItemDto.ConvertToClipMoveEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"element track item move finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"element track item move err", exception);
            }
        }

        /// <summary>
        /// 修剪轨道项
        /// </summary>
        /// <param name="videoTrackItemTrimDto"></param>
        void IElementTrackItemService.Trim(TrimElementTrackItemDto videoTrackItemTrimDto)
        {
            try
            {
                // The pause precedes serialization and conversion, so playback is stopped even if
                // ConvertToClipTrimEntity throws.
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.INFO, $"element track item trim begin:{JsonConvert.SerializeObject(videoTrackItemTrimDto)}");
                // The trim entity goes to the animation trim route, and its response is not
                // examined.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.AnimationTrim",
                    Data = videoTrackItemTrimDto.ConvertToClipTrimEntity()
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.INFO, $"element track item trim finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.ERROR, $"element track item trim err", exception);
            }
        }
    }
}
