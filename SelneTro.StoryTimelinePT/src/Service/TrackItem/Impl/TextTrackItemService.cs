/*
 * Turns text track item edits on the story timeline into requests for the bridge entry point.
 * Every operation runs the same steps: pause the player, log the input as JSON, build a
 * RequestEntity whose Path names the operation and whose Data comes from the DTO's own conversion
 * method, call Entry.Instance.CallApi, then log completion. Any exception along the way is logged
 * and swallowed, so callers get neither a result nor an error back. The methods are explicit
 * interface implementations, so they can only be reached through an ITextTrackItemService
 * reference.
 */
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service.TrackItem;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.TrackItem.Impl
{
    public class TextTrackItemService : TrackItemBaseService<TextTrackItemModel>, ITextTrackItemService
    {
        /// <summary>
        /// 日志
        /// </summary>
        private readonly ILog _logger = ApplicationServiceExtensions.GetService<ILog>(System.Windows.Application.Current);

        /// <summary>
        /// Adds text materials in one request. DragAdd sends the same path and the same payload
        /// shape.
        /// </summary>
        void ITextTrackItemService.BatchAdd(BatchAddTextTrackItemDto batchAddTextTrackItemDto)
        {
            try
            {
                // The pause comes first and has no condition, so playback stops even when the
                // conversion or the call below throws.
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"text track item batch add begin:{JsonConvert.SerializeObject(batchAddTextTrackItemDto)}");

                // Text entries go in the Text slot of a MaterialsAddEntity. The transition and
                // video services fill Trans and Media of the same entity type and send it to the
                // same path.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity
                    {
                        Text = batchAddTextTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };

                // The returned response is not read, so the finished line below is logged whenever
                // CallApi returns, whatever its outcome.
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"text track item batch add finished");
            }
            catch (Exception ex)
            {
                // Exceptions from serialization, conversion or the call end here and nothing is
                // rethrown.
                _logger.Log(LogType.Error, $"text track item batch add err", ex);
            }
        }

        /// <summary>
        /// Identical to BatchAdd except for DragAdd = true, which is the only field that tells the
        /// two requests apart.
        /// </summary>
        void ITextTrackItemService.DragAdd(DragAddTextTrackItemDto dragAddTextTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"text track item drag add begin:{JsonConvert.SerializeObject(dragAddTextTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MaterialAddFromMaterial",
                    Data = new SelneTro.Models.OperationFlow.MaterialsAddEntity
                    {
                        DragAdd = true,
                        Text = dragAddTextTrackItemDto.ConvertToMaterialAddEntity()
                    }
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"text track item drag add finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"text track item drag add err", ex);
            }
        }

        /// <summary>
        /// Move and MainTrackMove take the same DTO and the same ConvertToClipMoveEntity
        /// conversion; only the Path differs (TextMove versus MainTrackTextMove).
        /// </summary>
        void ITextTrackItemService.Move(MoveTextTrackItemDto moveTextTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item move begin:{JsonConvert.SerializeObject(moveTextTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TextMove",
                    Data = moveTextTrackItemDto.ConvertToClipMoveEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"video track item move finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"video track item move err", ex);
            }
        }

        void ITextTrackItemService.MainTrackMove(MoveTextTrackItemDto moveTextTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"video track item move begin:{JsonConvert.SerializeObject(moveTextTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MainTrackTextMove",
                    Data = moveTextTrackItemDto.ConvertToClipMoveEntity()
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
        /// Trim and MainTrackTextTrim likewise share the DTO and ConvertToClipTrimEntity and differ
        /// only in Path.
        /// </summary>
        void ITextTrackItemService.Trim(TrimTextTrackItemDto trimTextTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"text track item trim begin:{JsonConvert.SerializeObject(trimTextTrackItemDto)}");

                // The conversion runs inside the try, so a failing conversion is logged as a trim
                // error and no request is sent.
                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.TextTrim",
                    Data = trimTextTrackItemDto.ConvertToClipTrimEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"text track item trim finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"text track item trim err", ex);
            }
        }

        /// <summary>
        /// Sends the same trim entity as Trim, but to the MainTrackTextTrim path.
        /// </summary>
        void ITextTrackItemService.MainTrackTextTrim(TrimTextTrackItemDto trimTextTrackItemDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"text track item trim begin:{JsonConvert.SerializeObject(trimTextTrackItemDto)}");

                RequestEntity requestEntity = new RequestEntity
                {
                    Path = "PTProject.MainTrackTextTrim",
                    Data = trimTextTrackItemDto.ConvertToClipTrimEntity()
                };

                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"text track item trim finished");
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, $"text track item trim err", ex);
            }
        }
    }


}
