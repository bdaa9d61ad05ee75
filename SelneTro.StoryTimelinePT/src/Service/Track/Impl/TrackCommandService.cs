/*
 * Turns timeline editing commands and state queries into named requests sent through
 * Entry.Instance.CallApi. Commands that change the timeline (batch delete, crop, delete empty or
 * selected track, undo, redo) pause the shared player first, log the call and swallow any
 * exception after logging it. The Can* queries read a bool payload and fall back to false on any
 * other payload or an exception. The move check is the one method that talks to the user, showing
 * the bridge's message in a dialog when a move is refused; the slice-relational getter and setter
 * have no exception handling.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Track;
using SelneTro.StoryTimelinePT.Dtos.Track;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Service.Track.Impl
{
    public class TrackCommandService : ITrackCommandService
    {
        /// <summary>
        /// Both fields are resolved from the application's service container when the service is
        /// constructed.
        /// </summary>
        private readonly ILog _logger = Application.Current.GetService<ILog>();
        private readonly IDialogService _dialogService = Application.Current.GetService<IDialogService>();

        void ITrackCommandService.BatchDeleteTrackItem(IList<Dtos.TrackItem.DeleteTrackItemDto> batchDeleteTrackItemDtoList)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"track item batch delete begin:{JsonConvert.SerializeObject(batchDeleteTrackItemDtoList)}");
                // Each DTO is mapped with ConvertToDeleteClipEntity and the whole list goes in one
                // request, so three selected items produce one BatchDelete call carrying three
                // entities. A null list throws inside the try and is only logged.
                var deleteClipEntityList = batchDeleteTrackItemDtoList.Select(Dtos.TrackItem.DeleteTrackItemDto.ConvertToDeleteClipEntity).ToList();
                var requestEntity = new RequestEntity() { Path = "PTProject.BatchDelete", Data = deleteClipEntityList };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"track item batch delete finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"track item batch delete err", exception);
            }
        }
        bool ITrackCommandService.CanDeleteEmptyTrack()
        {
            try
            {
                _logger.Log(LogType.Debug, $"get can delete empty track begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.CanDeleteEmptyTrack" };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"get can  delete empty track finished");
                // Data must be a boxed bool that is true; null or any other type gives false, and
                // the response's success state is not checked.
                return responseEntity.Data is bool value && value;
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Info, $"get can  delete empty track err", exception);
                return false;
            }
        }
        bool ITrackCommandService.CanRedo()
        {
            try
            {
                _logger.Log(LogType.Debug, $"get can redo begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.CanRedo" };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"get can redo finished");
                // Same rule as CanDeleteEmptyTrack: only a boxed true payload counts.
                return responseEntity.Data is bool value && value;
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"get can redo err", exception);
                return false;
            }
        }
        bool ITrackCommandService.CanUndo()
        {
            try
            {
                _logger.Log(LogType.Debug, $"get can undo begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.CanUndo" };
                var responseEntity = Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Debug, $"get can undo finished");
                // Any payload other than a boxed true, or an exception, reports that undo is
                // unavailable.
                return responseEntity.Data is bool value && value;
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"get can undo err", exception);
                return false;
            }
        }
        void ITrackCommandService.Crop(VideoOrImageCropEditDto videoOrImageCropEditDto)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"crop begin:{JsonConvert.SerializeObject(videoOrImageCropEditDto)}");
              // The DTO converts itself via ConvertToCropEditEntity inside the try, so conversion
              // errors are caught and logged like bridge errors.
              var requestEntity = new RequestEntity() { Path = "PTProject.MediaCropEdit", Data = videoOrImageCropEditDto.ConvertToCropEditEntity() };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"crop finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"crop err", exception);
            }
        }
        void ITrackCommandService.DeleteEmptyTrack(string[] selectedTrackItemsIds)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"delete empty track begin");
                // The selected track item ids are passed unchanged as the payload; nothing here
                // filters or validates them, and null is sent as is.
                var requestEntity = new RequestEntity() { Path = "PTProject.DeleteEmptyTrack", Data = selectedTrackItemsIds };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"delete empty track finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"delete empty track err", exception);
            }
        }
        void ITrackCommandService.Redo()
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"redo begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.Redo" };
                // Sends no payload and ignores the response, so a redo with nothing to redo looks
                // the same to the caller as a successful one.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"redo finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"redo err", exception);
            }
        }
        void ITrackCommandService.Undo()
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"undo begin");
                var requestEntity = new RequestEntity() { Path = "PTProject.Undo" };
                // As with Redo, the response is discarded; only an exception is distinguishable,
                // and it is logged rather than rethrown.
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Info, $"undo finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"undo err", exception);
            }
        }

        void ITrackCommandService.DeleteSelectedTrack(string trackId)
        {
            try
            {
                ServiceFactory.Instance.PlayerService.Pause();
                _logger.Log(LogType.Info, $"DeleteSelectedTrack begin");
                // The track id is the whole payload; the player is paused first, as with the other
                // track-changing commands.
                var requestEntity = new RequestEntity() { Path = "PTProject.DeleteSelectedTrack", Data = trackId };
                Entry.Instance.CallApi(requestEntity);
                _logger.Log(LogType.Info, $"DeleteSelectedTrack finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"DeleteSelectedTrack err", exception);
            }
        }

        /// <summary>
        /// Unlike the other commands, locking does not pause the player; the track id and desired
        /// lock state travel together in a LockTrackEntity.
        /// </summary>
        void ITrackCommandService.LockTrack(string trackId, bool isLocked)
        {
            try
            {
                _logger.Log(LogType.Info, $"LockTrack begin");
                var requestEntity = new RequestEntity()
                {
                    Path = "PTProject.LockTrack",
                    Data = new LockTrackEntity()
                    {
                        IsLocked = isLocked,
                        TrackId = trackId
                    }
                };
                Entry.Instance.CallApi(requestEntity);

                _logger.Log(LogType.Debug, $"LockTrack finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"LockTrack err", exception);
            }
        }

        bool ITrackCommandService.CheckMainTrackCanMoveToAttachTrack(string clipId, int startFrameIndex, string destTrackId)
        {
            // Holds the bridge's refusal text so it can be shown in the dialog below.
            string checkResultMessage = string.Empty;
            try
            {
                _logger.Log(LogType.Info, $"CheckMainTrackCanMoveToAttachTrack begin");
                // startFrameIndex is sent as Time and destTrackId as DesTrackId.
                var requestEntity = new RequestEntity()
                {
                    Path = "PTProject.CheckMainTrackCanMoveToAttachTrack",
                    Data = new ClipMoveEntity()
                    {
                        ID = clipId,
                        Time = startFrameIndex,
                        DesTrackId = destTrackId,
                    }
                };
                var response = Entry.Instance.CallApi(requestEntity);
                // Code 0 means the move is allowed and returns immediately, without a dialog or
                // the finished log line.
                if (response.Code == 0)
                {
                    return true;
                }
                //返回提示
                checkResultMessage = response.Msg;
                // Any non-zero code shows the message in a single-button error dialog; if no
                // dialog service was resolved the ?. skips it silently. Either way the method
                // falls through to return false.
                _dialogService?.ShowMessageDialog(new DialogOptions
                {
                    Buttons = ButtonType.Yes,
                    DialogTitle = LanguageExtend._T("Common_Error"),
                    DialogMessage = checkResultMessage
                });
                _logger.Log(LogType.Debug, $"CheckMainTrackCanMoveToAttachTrack finished");
            }
            catch (Exception exception)
            {
                _logger.Log(LogType.Error, $"CheckMainTrackCanMoveToAttachTrack err", exception);

            }

            // Reached both after a refused move and after an exception, so false does not
            // distinguish the two.
            return false;
        }

        bool ITrackCommandService.GetSliceRelational()
        {
          // Reads the flag straight from the payload with no logging or exception handling, so
          // bridge errors reach the caller.
          return (bool)Entry.Instance.CallApi(new RequestEntity(){ Path = "PTProject.GetSliceRelational" }).Data;
        }

      void ITrackCommandService.SetSliceRelational(bool val)
        {
          // Sends the flag as the payload and ignores the response; it does not pause the player.
          Entry.Instance.CallApi(new RequestEntity() { Path = "PTProject.SetSliceRelational", Data = val });
        }
    }
}
