/*
 * Adds material to the media track, either as a batch or by drag, by sending a MaterialsAddEntity
 * with only its Media slot filled to PTProject.MaterialAddFromMaterial. Both methods pause the
 * player, log the DTO as JSON, call Entry.Instance.CallApi and log completion. Exceptions are
 * logged and not rethrown.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    public class MediaTrackItemService : IMediaTrackItemService
    {
        #region private property

        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);

        #endregion

        #region public method

        /// <summary>
        /// BatchAdd and DragAdd differ only in the DTO type they convert and in DragAdd = true; the
        /// path is the same.
        /// </summary>
        void IMediaTrackItemService.BatchAdd(Dtos.TrackItem.Media.BatchAddMediaTrackItemDto batchAddMediaTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "media track item batch add begin:" + JsonConvert.SerializeObject(batchAddMediaTrackItemDto), null);
                //pt规则：批量添加媒体素材
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity() { Media = batchAddMediaTrackItemDto.ConvertToMaterialAddEntity() }
                };
                // MaterialTrackItemService uses the same BatchAddMediaTrackItemDto conversion for
                // the video half of a mixed add, so a change to ConvertToMaterialAddEntity affects
                // both services.
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"media track item batch add finished", null);
            }
            catch (Exception ex)
            {
                // Errors, including a failing conversion or serialization, are logged and
                // swallowed.
                _logger.Log(LogType.Error, $"media track item batch add err", ex);
            }
        }

        void IMediaTrackItemService.DragAdd(Dtos.TrackItem.Media.DragAddMediaTrackItemDto dragAddMediaTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "media track item drag add begin:" + JsonConvert.SerializeObject(dragAddMediaTrackItemDto), null);
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new MaterialsAddEntity()
                    {
                        DragAdd = true,
                        Media = dragAddMediaTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"media track item drag add finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"media track item drag add err", ex);
            }
        }

        #endregion
    }
}
