/*
 * Adds a mixed set of materials, by batch or by drag, in one engine request by splitting it into
 * video and audio parts. Each method filters the incoming Materials by _Type into a media-track
 * DTO that gets the video items and TrackId, and an audio-track DTO that gets the audio items and
 * no TrackId. Both are converted and placed in the Media and Audio slots of a single
 * MaterialsAddEntity sent to PTProject.MaterialAddFromMaterial. Materials whose _Type is neither
 * video nor audio land in neither list and are dropped. As in the other track item services, the
 * player is paused first and any exception is logged, not rethrown.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    /// <summary>
    /// Unlike the image and motion services, this class has no base service and its methods are
    /// public, so they can also be called through a MaterialTrackItemService reference.
    /// </summary>
    public class MaterialTrackItemService : IMaterialTrackItemService
    {
        #region private property

        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);

        #endregion

        #region public method

        /// <summary>
        /// Example: Materials of [video A, audio B, video C, D of another type] gives Media built
        /// from [A, C] and Audio from [B], and D is left out. BeginTime and SelectedTrackItemsIds
        /// go to both DTOs; on the audio side the IDs become SelectedAudioTrackItemsIds.
        /// </summary>
        public void BatchAdd(Dtos.TrackItem.Material.BatchAddMaterialTrackItemDto batchAddMaterialTrackItemDto)
        {
            // If Materials is null, the Where call throws ArgumentNullException, which the catch
            // below logs; no request is sent in that case.
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, "material track item batch add begin:" + JsonConvert.SerializeObject(batchAddMaterialTrackItemDto), null);
                //媒体轨道加入视频素材
                var batchAddMediaTrackItemDto = new Dtos.TrackItem.Media.BatchAddMediaTrackItemDto()
                {
                    BeginTime = batchAddMaterialTrackItemDto.BeginTime,
                    TrackId = batchAddMaterialTrackItemDto.TrackId,
                    Materials = batchAddMaterialTrackItemDto.Materials.Where(s => s._Type == SelneTro.Models.MaterialType.video).ToList(),
                    SelectedTrackItemsIds = batchAddMaterialTrackItemDto.SelectedTrackItemsIds
                };
                //音频轨道加入音频素材
                var batchAddAudioTrackItemDto = new Dtos.TrackItem.Audio.BatchAddAudioTrackItemDto()
                {
                    BeginTime = batchAddMaterialTrackItemDto.BeginTime,
                    Materials = batchAddMaterialTrackItemDto.Materials.Where(s => s._Type == SelneTro.Models.MaterialType.audio).ToList(),
                    SelectedAudioTrackItemsIds = batchAddMaterialTrackItemDto.SelectedTrackItemsIds
                };
                //pt规则：批量添加媒体素材
                var materialAddEntity = new MaterialsAddEntity()
                {
                    Media = batchAddMediaTrackItemDto.ConvertToMaterialAddEntity(),
                    Audio = batchAddAudioTrackItemDto.ConvertToMaterialAddEntity()
                };
                // Media and Audio travel in one request, so the video and audio parts reach the
                // engine in a single CallApi call rather than in two.
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = materialAddEntity
                };
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"material track item batch add finished", null);
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller returns normally whether or not the add
                // reached the engine.
                _logger.Log(LogType.Error, $"material track item batch add err", ex);
            }
        }

        /// <summary>
        /// Builds the same request as BatchAdd from the drag DTO, with DragAdd set as in the
        /// single-track drag adds.
        /// </summary>
        public void DragAdd(Dtos.TrackItem.Material.DragAddMaterialTrackItemDto dragAddMaterialTrackItemDto)
        {
            try
            {
                //暂停播放器
                SingletonBase<ServiceFactory>.Instance.PlayerService.Pause();
                // The filtering and the sharing of IDs here match BatchAdd line for line, so any
                // change to the split rules has to be made in both methods.
                _logger.Log(LogType.Info, "material track item drag add begin:" + JsonConvert.SerializeObject(dragAddMaterialTrackItemDto), null);
                //媒体轨道加入视频素材
                var batchAddMediaTrackItemDto = new Dtos.TrackItem.Media.BatchAddMediaTrackItemDto()
                {
                    BeginTime = dragAddMaterialTrackItemDto.BeginTime,
                    TrackId = dragAddMaterialTrackItemDto.TrackId,
                    Materials = dragAddMaterialTrackItemDto.Materials.Where(s => s._Type == SelneTro.Models.MaterialType.video).ToList(),
                    SelectedTrackItemsIds = dragAddMaterialTrackItemDto.SelectedTrackItemsIds
                };
                //音频轨道加入音频素材
                var batchAddAudioTrackItemDto = new Dtos.TrackItem.Audio.BatchAddAudioTrackItemDto()
                {
                    BeginTime = dragAddMaterialTrackItemDto.BeginTime,
                    Materials = dragAddMaterialTrackItemDto.Materials.Where(s => s._Type == SelneTro.Models.MaterialType.audio).ToList(),
                    SelectedAudioTrackItemsIds = dragAddMaterialTrackItemDto.SelectedTrackItemsIds
                };
                //pt规则：批量添加媒体素材
                var materialAddEntity = new MaterialsAddEntity()
                {
                    DragAdd = true,
                    Media = batchAddMediaTrackItemDto.ConvertToMaterialAddEntity(),
                    Audio = batchAddAudioTrackItemDto.ConvertToMaterialAddEntity()
                };
                // The path matches BatchAdd, so the engine tells batch and drag apart only by the
                // payload's DragAdd flag.
                var request = new RequestEntity()
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = materialAddEntity
                };
                // An empty audio or video list is still converted and sent; this method does not
                // check either list for items.
                Entry.Instance.CallApi(request);
                _logger.Log(LogType.Info, $"material track item drag add finished", null);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"material track item drag add err", ex);
            }
        }

        #endregion
    }
}
