/*
 * Forwards preview-edit requests to PTProject paths through Entry.Instance.CallApi. The interface
 * UpdatePreviewEdit fills in the selected id from the selection service when the caller passes
 * none and exactly one track item is selected, then hands a DTO to the private overload, which
 * converts and sends it. Every method except ClearPropertyEditCacheEditPreview catches and logs
 * exceptions from its call.
 */
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.PreviewPlayer.Impl
{
    /// <summary>
    /// 预览编辑服务业务处理
    /// </summary>
    public class PreviewEditService : IPreviewEditService
    {
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        /// <summary>
        /// Sends the given entity as it is, without conversion.
        /// </summary>
        void IPreviewEditService.UpdateSwitchPreviewEditView(PtUpdatePreviewEditEntity updatePreViewEditDto)
        {
            try
            {
                _logger.Log(LogType.Debug, $"UpdateSwitchPreviewEditView begin:edit");
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.UpdateSwitchPreviewEditView",
                    Data = updatePreViewEditDto
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"UpdateSwitchPreviewEditView finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"UpdateSwitchPreviewEditView err", ex);
            }
        }

        /// <summary>
        /// The flag itself is sent as data.
        /// </summary>
        void IPreviewEditService.SwitchPreviewEdit(bool isEdit)
        {
            try
            {
                _logger.Log(LogType.Debug, $"switch preview edit begin:edit {isEdit}");
                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.SwitchPreviewEditView",
                    Data = isEdit
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"switch preview edit finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"switch preview edit err", ex);
            }
        }

        /// <summary>
        /// Conversion runs inside the try, so a conversion error is logged rather than thrown; the
        /// DTO is serialized into the Info log first.
        /// </summary>
        private void UpdatePreviewEdit(UpdatePreViewEditDto updatePreViewEditDto)
        {
            try
            {
                _logger.Log(LogType.Info, $"update preview edit begin:{JsonConvert.SerializeObject(updatePreViewEditDto)}");

                var requestEntity = new RequestEntity
                {
                    Path = "PTProject.UpdatePreviewEdit",
                    Data = updatePreViewEditDto.ConvertToPtUpdatePreviewEditEntity()
                };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"update preview edit finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"update preview edit err", ex);
            }
        }

        /// <summary>
        /// The selection lookup sits outside any try, so its exceptions reach the caller; with zero
        /// or several selections, or a selected item that is not a TrackItemBaseModel, the id stays
        /// null or empty.
        /// </summary>
        void IPreviewEditService.UpdatePreviewEdit(int currentFrameIndex, string singleSelectedId, bool screenshot)
        {
            if (string.IsNullOrEmpty(singleSelectedId))
            {
                var selected = SingletonBase<ServiceFactory>.Instance.SelectionService.GetSelected();
                if (selected.Count == 1)
                {
                    if (selected.First() is TrackItemBaseModel trackItemBaseModel)
                    {
                        singleSelectedId = trackItemBaseModel.Id;
                    }
                }
            }
            var updatePreViewEditDto = new UpdatePreViewEditDto
            {
                CurrentFrameIndex = currentFrameIndex,
                SingleSelectedId = singleSelectedId,
                Screenshot = screenshot
            };
            UpdatePreviewEdit(updatePreViewEditDto);
        }

        /// <summary>
        /// Sends a path with no data and no try, so exceptions from the call propagate.
        /// </summary>
        void IPreviewEditService.ClearPropertyEditCacheEditPreview()
        {
            var requestEntity = new RequestEntity
            {
                Path = "PTProject.ClearPropertyEditCacheEditPreview"
            };
            Entry.Instance.CallApi(requestEntity);
        }
    }
}
