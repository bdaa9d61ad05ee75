/*
 * Handles timeline actions that drive the preview player and place dropped materials on tracks. A
 * double-click on a track item seeks the player to the item's start frame, updates the preview
 * edit view and makes the item the single selection. Selection messages are matched back to track
 * items by track id and item id. Dropped media lists are routed by material type and category to
 * add handlers, or batch-added to the main professional track at the play line frame. Player
 * status and progress events from the preview API are moved onto the UI dispatcher, where they
 * update CurrentPlayStatus, the play line frame and split availability.
 */
using SelneTro.Bridge;
using SelneTro.Common.Base;
using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.OperationFlow;
using SelneTro.Models;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.MessengerModel.Timeline;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;
using SelneTro.StoryTimelinePT.Dtos.Track;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Material;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Media;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        #region Click Operation

        //Timeline double click handle
        private async void OnTrackItemDoubleClick(TrackItemBaseModel trackItemBaseModel)
        {
            //block handle message during animation completed
            Messenger.Default.Send(true, TimeLineTokenType.BlockPreviewBackAnimationComplete);
            // A null item returns here, after the block message has already been sent. The item's
            // start frame below is the seek target on both player paths.
            if (trackItemBaseModel == null) return;
            var targetFrameIndex = trackItemBaseModel.TrackStartFrameIndex;

            //locate player
            var seekPlayerDto = new SeekPlayerDto
            {
                FrameIndex = targetFrameIndex
            };

            // Stays false only when the status read below is Pause, so it selects between the two
            // seek paths.
            var isNeedResume = false;

            // Read once at entry. Both branches below test this value, not a live status.
            var playStatus = ServiceFactory.Instance.PlayerService.GetPlayerStatus();

            // Only a player that is not playing (Pause is the same state as Play) gets the
            // seek-with-preview-edit path; a playing player is handled after the selection update
            // further down.
            if (playStatus != PlayStatus.Pause)
            {
                // Only caption, blank caption, transition and custom effect items open the edit
                // view, and the screenshot flag follows the same value.
                var isShowEditView = (trackItemBaseModel.TrackItemType == TrackItemType.Caption
                    || trackItemBaseModel.TrackItemType == TrackItemType.BlankCaption
                    || trackItemBaseModel.TrackItemType == TrackItemType.Transition
                    || trackItemBaseModel.TrackItemType == TrackItemType.CustomEffect);
                // An item flagged as not found never opens the edit view, even when its type
                // qualifies.
                if (trackItemBaseModel.IsNotFound)
                {
                    isShowEditView = false;
                }
                // Marks that this path has already seeked, so the later playing-player seek block
                // is skipped.
                isNeedResume = true;
                if (!isShowEditView)
                {
                    // For other item types, preview edit is switched off before the seek. The
                    // update below then carries ShowEditView false.
                    ServiceFactory.Instance.PreviewEditService.SwitchPreviewEdit(false);
                }
                ServiceFactory.Instance.PlayerService.Seek(seekPlayerDto);
                // Example: a caption starting at frame 120 gives CurrentFrameIndex 120,
                // ShowEditView true and Screenshot true. The DTO is converted to the PT entity
                // before it is passed on.
                var updatePreviewEditDto = new UpdatePreViewEditDto
                {
                    CurrentFrameIndex = targetFrameIndex,
                    SingleSelectedId = trackItemBaseModel.Id,
                    ShowEditView = isShowEditView,
                    Screenshot = isShowEditView
                };
                ServiceFactory.Instance.PreviewEditService.UpdateSwitchPreviewEditView(updatePreviewEditDto.ConvertToPtUpdatePreviewEditEntity());
            }

            //focus on the selected track
            ServiceFactory.Instance.SelectionService.SingleSelected(trackItemBaseModel);
            // Runs on both paths, after the single selection is set.
            ServiceFactory.Instance.SelectionService.NotifyProperty(true);

            // This block runs only when the player was playing at the start of the handler: it is
            // paused, seeked and played again.
            if (!isNeedResume)
            {
                // playStatus is replaced by a fresh read before pausing. The Play call below
                // therefore depends on the status the service reports at this moment, not on the
                // value read at entry.
                if (playStatus == PlayStatus.Pause)
                {
                    playStatus = ServiceFactory.Instance.PlayerService.GetPlayerStatus();
                    ServiceFactory.Instance.PlayerService.Pause();
                }
                ServiceFactory.Instance.PlayerService.Seek(seekPlayerDto);
                if (playStatus == PlayStatus.Pause)
                {
                    ServiceFactory.Instance.PlayerService.Play();
                }
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// With exactly one entry, the matching item becomes the single selection; if nothing
        /// matches, the selection is left unchanged. Any other count, including zero, clears the
        /// selection and selects every match, so an empty list ends with nothing selected.
        /// </summary>
        private void OnSetTimelineSelectedItemAction(List<TimelineSelectedItemModel> timelineSelectedItems)
        {
            if (timelineSelectedItems.Count == 1)
            {
                var newSelectedItems = timelineSelectedItems.FirstOrDefault();
                if (newSelectedItems == null) return;
                // Placeholder tracks are excluded, so ids that belong only to them never match.
                var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == newSelectedItems.TrackId);
                var trackItem = track?.TrackItems.FirstOrDefault(s => s.Id == newSelectedItems.Id);
                if (trackItem != null)
                {
                    ServiceFactory.Instance.SelectionService.SingleSelected(trackItem);
                    return;
                }
            }
            else
            {
                // The multi-select path clears the selection first. Entries whose track or item id
                // has no match are skipped silently.
                ServiceFactory.Instance.SelectionService.ClearSelected();
                var multipleSelectedItems = new List<ISelectable>();
                foreach (var newSelectedItems in timelineSelectedItems)
                {
                    var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == newSelectedItems.TrackId);
                    var trackItem = track?.TrackItems.FirstOrDefault(s => s.Id == newSelectedItems.Id);
                    if (trackItem != null)
                    {
                        multipleSelectedItems.Add(trackItem);
                    }
                }
                ServiceFactory.Instance.SelectionService.Selected(multipleSelectedItems);
            }
        }

        /// <summary>
        /// Each call removes only the handler registered for this instance with the same message
        /// type, token and method. A pair that differs from its registration stays subscribed.
        /// </summary>
        private void MessengerUnRegister()
        {
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.PrepareMediaAdd, OnPrepareMediaAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.PrepareTextAdd, OnPrepareTextAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.PrepareElementAdd, OnPrepareElementAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyFilterToCurrentSource, OnPrepareFilterAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyFilterToSelectedSource, OnFilterApplySelectedAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyFilterToAllSource, OnPrepareFilterApplyAllAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyEffectToCurrentSource, OnPrepareEffectAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyMotionToCurrentSource, OnPrepareMotionAddAction);

            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyTransitionToCurrentSource, OnPrepareTransitionAddAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyTransitionToSelectedSource, OnTransitionApplySelectedAction);
            Messenger.Default.Unregister<List<MaterialModel>>(this, MessageTokenType.ApplyTransitionToAllSource, OnTransitionApplyToAllAction);
            Messenger.Default.Unregister<List<TimelineSelectedItemModel>>(this, ProfessionalTrackMessageTokenType.SetTimelineSelectedItem, OnSetTimelineSelectedItemAction);
        }
        /// <summary>
        /// A list with one shared _Type goes to a single handler. Video goes to the video handler
        /// if every category is Videos, to the image handler if every category is Pictures, and
        /// otherwise to the mixed media handler. Music goes to the audio handler. Any other type is
        /// ignored. An empty list yields zero groups and takes the batch branch.
        /// </summary>
        private void OnPrepareMediaAddAction(List<MaterialModel> list)
        {
            if (list.GroupBy(s => s._Type).Count() == 1)
            {
                var materialModel = list.FirstOrDefault();
                if (materialModel == null) return;
                switch (materialModel._Type)
                {
                    case MaterialType.Video:
                        if (list.All(s => s.Category == MediaType.Videos))
                        {
                            OnPrepareVideoAddAction(list);
                        }
                        else if (list.All(s => s.Category == MediaType.Pictures))
                        {
                            OnPrepareImageAddAction(list);
                        }
                        else
                        {
                            OnPrepareMediaTrackItemAddAction(list);
                        }
                        break;
                    //music
                    case MaterialType.Music:
                        OnPrepareAudioAddAction(list);
                        break;
                }
            }
            else
            {
                //media type only put int main track
                var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsMain && s.TrackType == TrackType.Professional);
                // With no main professional track, or with that track locked, the drop is dropped
                // without notice.
                if (track == null) return;
                if (track.IsLocked) return;
                // The play line frame is converted to int and becomes the insert position. The ids
                // of selected media items go with the request.
                var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
                var batchAddMaterialTrackItemDto = new BatchAddMaterialTrackItemDto
                {
                    Materials = list,
                    TrackId = track.Id,
                    BeginTime = beginTime,
                    SelectedTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Media)
                };
                ServiceFactory.Instance.MaterialTrackItemService.BatchAdd(batchAddMaterialTrackItemDto);
            }
        }

        /// <summary>
        /// Only Video-type materials are kept. For example, three videos and one music item send
        /// just the three videos, and a list with no videos does nothing.
        /// </summary>
        private void OnPrepareMediaTrackItemAddAction(List<MaterialModel> list)
        {
            var mediaMaterialList = list.Where(data => data._Type == MaterialType.Video).ToList();
            if (mediaMaterialList.Count == 0) return;
            //media type only put int main track
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsMain && s.TrackType == TrackType.Professional);
            if (track == null) return;
            if (track.IsLocked) return;
            var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            var batchAddMediaTrackItemDto = new BatchAddMediaTrackItemDto
            {
                Materials = mediaMaterialList,
                TrackId = track.Id,
                BeginTime = beginTime,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Media)
            };
            // Uses the media track item service, unlike the mixed-type batch above, which uses the
            // material track item service.
            ServiceFactory.Instance.MediaTrackItemService.BatchAdd(batchAddMediaTrackItemDto);

        }

        #region api

        /// <summary>
        /// Registers the timeline player with the preview API under this module's source name. The
        /// callbacks can arrive on any thread.
        /// </summary>
        private void ApiCallRegister()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Preview.AddPreviewEvent",
                Data = new AddPreviewEvent
                {
                    PlayerId = EPort.Timeline.ToString(),
                    Source = "StoryTimelinePT",
                    StatusChange = (playStatus) =>
                    {
                        // On the UI thread the handler runs directly. Otherwise Invoke runs it on
                        // the dispatcher and blocks the calling thread until it finishes.
                        if (Application.Current.Dispatcher.CheckAccess())
                        {
                            OnStatusChangeChanged(playStatus);
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                OnStatusChangeChanged(playStatus);
                            });
                        }
                    },
                    CommandCompleted = () =>
                    {
                    },
                    ProgressChanged = (progress) =>
                    {
                        // Progress updates are guarded: they stop when Application.Current is
                        // null, and exceptions are logged rather than rethrown. The status
                        // callback above has no such guard.
                        try
                        {
                            if (Application.Current == null) return;
                            if (Application.Current.Dispatcher.CheckAccess())
                            {
                                OnPlayProgressChanged(progress);
                            }
                            else
                            {
                                Application.Current?.Dispatcher.Invoke(() =>
                                {
                                    OnPlayProgressChanged(progress);
                                });
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.Log(LogType.Error, "ProgressChanged error:" + e.Message, e);
                        }
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Every status is stored, but only Play triggers a split recalculation and a
        /// CanExecuteChanged notification.
        /// </summary>
        private void OnStatusChangeChanged(PlayStatus playStatus)
        {
            CurrentPlayStatus = playStatus;
            if (CurrentPlayStatus == PlayStatus.Play)
            {
                SetPlayLineCanSplit(true);
            }
        }

        private void OnPlayProgressChanged(PlayProgressInfo progressInfo)
        {
            // Progress reported with this player's own source id is ignored. Only other sources
            // update the service frame, the play line and PlayProgressChangedAction.
            if (progressInfo.Source != ServiceFactory.Instance.PlayerService.GetSourceId())
            {
                ServiceFactory.Instance.PlayerService.SetCurrentFrameIndex(progressInfo.CurrentFrameNo);
                TrackTimeTickModel.PlayLineFrameIndex = progressInfo.CurrentFrameNo;
                PlayProgressChangedAction?.Invoke(progressInfo.CurrentFrameNo,progressInfo.Source);
            }
        }
        /// <summary>
        /// If the status is anything but Pause, CanSplit is asked of PlayLineService at the integer
        /// play line frame. Under Pause it is forced to false, and it is written only if it was
        /// true.
        /// </summary>
        private void SetPlayLineCanSplit(bool isCanSplitChanged)
        {
            if (CurrentPlayStatus != PlayStatus.Pause)
            {
                var playLine = TrackTimeTickModel.PlayLineFrameIndex;
                var canSplit = ServiceFactory.Instance.PlayLineService.CanShowSplit((int)playLine);
                TrackTimeTickModel.CanSplit = canSplit;
            }
            else
            {
                if (TrackTimeTickModel.CanSplit)
                {
                    TrackTimeTickModel.CanSplit = false;
                }
            }
            // Only when the caller asks. OnStatusChangeChanged passes true, and if SplitCmd is not
            // a RelayCommand nothing is raised.
            if (isCanSplitChanged)
            {
                (SplitCmd as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
        #endregion
    }
}
