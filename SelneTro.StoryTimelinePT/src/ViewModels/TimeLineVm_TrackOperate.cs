/*
 * Applies timeline edit events to the view model's track and item models. OnTrackOperateAction
 * takes a ProfessionalTrackEventEntity, logs it and switches on EventType to a handler; most
 * handlers find the target track and item by id through GetTracksExcludePlaceholderTrack and then
 * change or add models. After a dispatch that does not return early, it refreshes the
 * empty-timeline guide visibility. Selection changes arrive through the messenger and set the
 * speed menu visibility. A prepared effect material is batch-added at the play line for the
 * currently selected items.
 */
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Converters;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm
    {
        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="entity"></param>
        internal void OnTrackOperateAction(ProfessionalTrackEventEntity entity)
        {
            // The event type is read before the try block so that the catch handler can still name
            // it in the error log.
            var eventType = entity.EventType;
            try
            {
                // Types in this list skip the begin and finish log lines. The list is not the same
                // as the list of no-op cases below: TrackMarkReachedChange,
                // AutoControlPlayPosition, AutoControlPauseState and StartBatchAdd are still
                // logged although the switch does nothing for them.
                var needLog = eventType != ProfessionalTrackEventType.None
                              && eventType != ProfessionalTrackEventType.WindowLoaded
                              && eventType != ProfessionalTrackEventType.PlayingLine140msTick
                              && eventType != ProfessionalTrackEventType.RefreshPlayingTime
                              && eventType != ProfessionalTrackEventType.TrackItemSelectChange
                              && eventType != ProfessionalTrackEventType.StartSetMediaMute
                              && eventType != ProfessionalTrackEventType.EndSetMediaMute
                              && eventType != ProfessionalTrackEventType.TrackMediaStopped
                              && eventType != ProfessionalTrackEventType.ManualControlProgress
                              && eventType != ProfessionalTrackEventType.EndBatchAdd
                              && eventType != ProfessionalTrackEventType.ScrollByMouseDrag;
                if (needLog)
                {
                    _logger.Log(LogType.Info, $"do track operate type:{eventType} begin", null);
                }

                // Each case hands the entity to one handler. Handlers read EventData and cast it
                // to their own payload type, and most of them return quietly when the cast fails.
                switch (entity.EventType)
                {
                    // These event types are accepted but have no effect here. Control still
                    // reaches the finish log and the guide visibility refresh after the switch.
                    case ProfessionalTrackEventType.None:
                    case ProfessionalTrackEventType.WindowLoaded:
                    case ProfessionalTrackEventType.PlayingLine140msTick:
                    case ProfessionalTrackEventType.RefreshPlayingTime:
                    case ProfessionalTrackEventType.TrackItemSelectChange:
                    case ProfessionalTrackEventType.StartSetMediaMute:
                    case ProfessionalTrackEventType.EndSetMediaMute:
                    case ProfessionalTrackEventType.TrackMarkReachedChange:
                    case ProfessionalTrackEventType.TrackMediaStopped:
                    case ProfessionalTrackEventType.ManualControlProgress:
                    case ProfessionalTrackEventType.AutoControlPlayPosition:
                    case ProfessionalTrackEventType.AutoControlPauseState:
                    case ProfessionalTrackEventType.StartBatchAdd:
                    case ProfessionalTrackEventType.EndBatchAdd:
                    case ProfessionalTrackEventType.ScrollByMouseDrag:
                        break;
                    case ProfessionalTrackEventType.AddStoryClip:
                        {
                            // Returning here, instead of breaking, also skips the finish log and
                            // SetAddGuideViewVisibility for a payload that is not an
                            // AddClipContent.
                            if (!(entity.EventData is AddClipContent content1))
                            {
                                return;
                            }
                            //如果有引导，则发射next
                            if (_guideService.IsShowGuide())
                            {
                                _guideService?.Next();
                            }
                            // Only the Videos and Pictures categories are handled. A clip with any
                            // other category falls through without change, but the guide has
                            // already advanced.
                            if (content1.RawModel.Category == MediaType.Videos)
                            {
                                DoAddVideoClip(content1);
                            }
                            else if (content1.RawModel.Category == MediaType.Pictures)
                            {
                                DoAddImageClip(content1);
                            }
                        }
                        break;
                    case ProfessionalTrackEventType.AddAudio:
                        DoAddAudioClip(entity);
                        break;
                    case ProfessionalTrackEventType.DeleteStoryClip:
                        {
                            // As in AddStoryClip, a payload of the wrong type returns before the
                            // finish log and the guide visibility refresh.
                            if (!(entity.EventData is AddClipContent content2))
                            {
                                return;
                            }
                            if (content2.RawModel.Category == MediaType.Videos)
                            {
                                DoDeleteVideoClip(content2);
                            }
                            else if (content2.RawModel.Category == MediaType.Pictures)
                            {
                                DoDeleteImageClip(content2);
                            }
                        }
                        break;
                    case ProfessionalTrackEventType.CleanStoryTimeline:
                        DoCleanStoryTimeline();
                        break;
                    case ProfessionalTrackEventType.SetSelection:
                        DoSetSelection(entity);
                        break;
                    case ProfessionalTrackEventType.AnimationAdd:
                        DoAnimationAdd(entity);
                        break;
                    case ProfessionalTrackEventType.AnimationDelete:
                        DoAnimationDelete(entity);
                        break;
                    case ProfessionalTrackEventType.TrackAdd:
                        DoTrackAdd(entity);
                        break;
                    case ProfessionalTrackEventType.TrackDelete:
                        DoTrackDelete(entity);
                        break;
                    case ProfessionalTrackEventType.UpdatePreviewEdit:
                        DoUpdatePreviewEdit(entity);
                        break;
                    case ProfessionalTrackEventType.TransitionAdd:
                        DoTransitionAdd(entity);
                        break;
                    case ProfessionalTrackEventType.TransitionDelete:
                        DoTransitionDelete(entity);
                        break;
                    case ProfessionalTrackEventType.UpdateTrackItemBeginEndTime:
                        DoUpdateTrackItemBeginEndTime(entity);
                        break;
                    case ProfessionalTrackEventType.AudioDelete:
                        DoAudioDelete(entity);
                        break;
                    case ProfessionalTrackEventType.TextAdd:
                        DoTextAdd(entity);
                        break;
                    case ProfessionalTrackEventType.TextDelete:
                        DoTextDelete(entity);
                        break;
                    case ProfessionalTrackEventType.TrackFilterAdd:
                        {
                            //如果有引导，则发射next
                            if (_guideService.IsShowGuide())
                            {
                                _guideService?.Next();
                            }
                            DoAddTrackFilter(entity);
                        }
                        break;
                    case ProfessionalTrackEventType.TrackFilterDelete:
                        DoDeleteTrackFilter(entity);
                        break;
                    case ProfessionalTrackEventType.TrackMotionAdd:
                        DoAddTrackMotion(entity);
                        break;
                    case ProfessionalTrackEventType.TrackMotionDelete:
                        DoDeleteTrackMotion(entity);
                        break;
                    case ProfessionalTrackEventType.ClipFilterAdd:
                        DoAddClipFilter(entity);
                        break;
                    case ProfessionalTrackEventType.ClipFilterDelete:
                        DoDeleteClipFilter(entity);
                        break;
                    case ProfessionalTrackEventType.ClipMotionAdd:
                        DoAddClipMotion(entity);
                        break;
                    case ProfessionalTrackEventType.ClipMotionDelete:
                        DoDeleteClipMotion(entity);
                        break;
                    case ProfessionalTrackEventType.AfterSetMediaMute:
                        DoAfterSetMediaMute(entity);
                        break;
                    case ProfessionalTrackEventType.NotifyTotalFramesChanged:
                        DoNotifyTotalFramesChanged(entity);
                        break;
                    case ProfessionalTrackEventType.ClipEffectAdd:
                        DoAddClipEffect(entity);
                        break;
                    case ProfessionalTrackEventType.ClipEffectDelete:
                        DoDeleteClipEffect(entity);
                        break;
                    case ProfessionalTrackEventType.TrackEffectAdd:
                        DoAddTrackEffect(entity);
                        break;
                    case ProfessionalTrackEventType.TrackEffectDelete:
                        DoDeleteTrackEffect(entity);
                        break;
                    case ProfessionalTrackEventType.LockTrackEffect:
                        DoLockTrackEffect(entity);
                        break;
                }

                if (needLog)
                {
                    _logger.Log(LogType.Success, $"do track operate type:{eventType} finished", null);
                }

                //Set visible of add guide view
                SetAddGuideViewVisibility();
            }
            catch (Exception ex)
            {
                // The exception is logged with the event type and then rethrown with `throw;`,
                // which keeps the original stack trace; the caller still sees the failure.
                _logger.Log(LogType.Error, $"do track operate type:{eventType} err", ex);
                throw;
            }
        }

        private void SetAddGuideViewVisibility()
        {
            // The add guide is visible only when TracksOnTrackBaseModelsum is zero; any other
            // value collapses it.
            IsVisibFor = TracksOnTrackBaseModelsum == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Replaces the current selection with the items named in a List&lt;SelectedOperEntity&gt;.
        /// A payload of any other type leaves the selection untouched.
        /// </summary>
        private void DoSetSelection(ProfessionalTrackEventEntity entity)
        {
            if (entity.EventData is List<SelectedOperEntity> selectedOperEntities)
            {
                // The selection is cleared before any lookup. If an id cannot be resolved, the
                // result is an empty or partial selection rather than the old one.
                ServiceFactory.Instance.SelectionService.ClearSelected();
                // Exactly one entry takes the SingleSelected path. Zero entries go to the else
                // branch and call Selected with an empty list.
                if (selectedOperEntities.Count == 1)
                {
                    var first = selectedOperEntities.FirstOrDefault();
                    // A null first entry, or a track or item id that is not found, returns and
                    // leaves the selection cleared.
                    if (first == null)
                    {
                        return;
                    }
                    var trackBaseModel =
                        GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == first.Element.TrackID);
                    if (trackBaseModel == null)
                    {
                        return;
                    }
                    var trackItemBaseModel = trackBaseModel.TrackItems.FirstOrDefault(s => s.Id == first.Element.ID);
                    if (trackItemBaseModel != null)
                    {
                        ServiceFactory.Instance.SelectionService.SingleSelected(trackItemBaseModel);
                    }
                }
                else
                {
                    var trackItems = new List<ISelectable>();
                    // Each entry is resolved independently: its track by Element.TrackID, then its
                    // item by Element.ID. Entries whose track or item is missing are skipped, so
                    // the final list can be shorter than the input.
                    foreach (var selectedOperEntity in selectedOperEntities)
                    {
                        var trackBaseModel = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == selectedOperEntity.Element.TrackID);
                        if (trackBaseModel == null)
                        {
                            continue;
                        }
                        var trackItemBaseModel = trackBaseModel.TrackItems.FirstOrDefault(s => s.Id == selectedOperEntity.Element.ID);
                        if (trackItemBaseModel != null)
                        {
                            trackItems.Add(trackItemBaseModel);
                        }
                    }
                    ServiceFactory.Instance.SelectionService.Selected(trackItems);
                }
            }
        }

        private void DoNotifyTotalFramesChanged(ProfessionalTrackEventEntity entity)
        {
            Typeface typeface = new Typeface(new FontFamily("ArialMT"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            FormattedText ft = new FormattedText(TimeFrameConverter.ParseFramesByUintToString(TrackTimeTickModel.EndFrameIndex, TrackTimeTickModel.Fps),
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                typeface,
                10, Brushes.Red);
            // Only an int payload is applied. RealEndFrameIndex takes the new total, and AutoSize
            // then rescales the tick model. Any other payload type leaves the tick model
            // unchanged.
            switch (entity.EventData)
            {
                case int totalFrames:
                    TrackTimeTickModel.RealEndFrameIndex = totalFrames;
                    TrackTimeTickModel.AutoSize();//动态调整
                    break;
            }
        }

        /// <summary>
        /// The preview is redrawn for editing at the frame of the event (after a command, or on
        /// undo/redo at the clip's start): the play line and the player's frame follow it.
        /// </summary>
        private void DoUpdatePreviewEdit(ProfessionalTrackEventEntity entity)
        {
            // A payload that is not a PreviewEditEntity returns without moving either the player
            // or the play line.
            if (!(entity.EventData is PreviewEditEntity previewEdit))
            {
                return;
            }
            // The player's frame and the play line are both set to the same frame, so the preview
            // and the timeline cursor stay in step.
            ServiceFactory.Instance.PlayerService.SetCurrentFrameIndex(previewEdit.Frame);
            TrackTimeTickModel.PlayLineFrameIndex = previewEdit.Frame;
        }

        /// <summary>
        /// Routes a begin/end time change to the updater for the element's TimeLineItemType. A
        /// payload that is not an UpdateBeginEndTimeEntity is ignored.
        /// </summary>
        private void DoUpdateTrackItemBeginEndTime(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is UpdateBeginEndTimeEntity updateBeginEndTimeEntity))
            {
                return;
            }
            switch (updateBeginEndTimeEntity.ElementType)
            {
                case TimeLineItemType.Text:
                    UpdateTextTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Animation:
                    UpdateAnimationTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Clip:
                    if (!(updateBeginEndTimeEntity.Element is AddClipContent clipContent))
                    {
                        return;
                    }
                    // Videos use the video updater. Every other category, not only Pictures, goes
                    // to the image updater.
                    if (clipContent.RawModel.Category == MediaType.Videos)
                    {
                        UpdateVideoTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    }
                    else
                    {
                        UpdateImageTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    }
                    break;
                case TimeLineItemType.Transition:
                    UpdateTransitionTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Audio:
                    UpdateAudioTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Filter:
                    UpdateFiltersTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Effect:
                    UpdateEffectsTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                case TimeLineItemType.Motion:
                    UpdateMotionTrackItemBeginEndTime(updateBeginEndTimeEntity);
                    break;
                // Unknown is ignored on purpose. A value outside the listed cases throws
                // ArgumentOutOfRangeException, which OnTrackOperateAction logs and rethrows.
                case TimeLineItemType.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Shared writer for item time ranges. It finds the item by track id and then by item id,
        /// searching non-placeholder tracks only, and returns quietly if either is missing.
        /// </summary>
        private void UpdateTrackItemBeginEndTime(string trackId, string trackItemId, int beginTime, int endTime,
            string sourceStartFrameIndexStr, string sourceEndFrameIndexStr)
        {
            var trackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == trackId)?.TrackItems
                .FirstOrDefault(s => s.Id == trackItemId);
            if (trackItem == null)
            {
                return;
            }

            // Track start and end frames are always overwritten with the values passed in.
            trackItem.TrackStartFrameIndex = beginTime;
            trackItem.TrackEndFrameIndex = endTime;
            // Source frames change only when the string parses as an int. For example, "120" sets
            // SourceStartFrameIndex to 120, while null or non-numeric text keeps the old value.
            if (int.TryParse(sourceStartFrameIndexStr, out int sourceStartFrameIndex))
            {
                trackItem.SourceStartFrameIndex = sourceStartFrameIndex;
            }
            if (int.TryParse(sourceEndFrameIndexStr, out int sourceEndFrameIndex))
            {
                trackItem.SourceEndFrameIndex = sourceEndFrameIndex;
            }
        }

        /// <summary>
        /// Flattens the items of all non-placeholder tracks, keeps those with IsSelected set, and
        /// returns their ids in track order. With the default None, every selected item is
        /// included.
        /// </summary>
        internal string[] GetSelectedTrackItemsIds(TrackItemType trackItemType = TrackItemType.None)
        {
            var selectedTrackItemBaseModels = GetTracksExcludePlaceholderTrack()
                .SelectMany(trackBaseModel => trackBaseModel.TrackItems, (trackBaseModel, trackItem) => new
                {
                    trackBaseModel,
                    trackItem
                })
                .Where(s => s.trackItem.IsSelected);
            if (trackItemType != TrackItemType.None)
            {
                selectedTrackItemBaseModels = selectedTrackItemBaseModels.Where(s => s.trackItem.TrackItemType == TrackItemType.Video);
            }
            // ToArray runs the query once, so the returned ids are a snapshot of the selection at
            // this call.
            return selectedTrackItemBaseModels.Select(s => s.trackItem.Id).ToArray();
        }

        #region SpeedMenuVisibility

        public Visibility SpeedMenuVisibility
        {
            get => _speedMenuVisibility;
            // The setter raises PropertyChanged on every assignment, even when the value has not
            // changed.
            set
            {
                _speedMenuVisibility = value;
                OnPropertyChanged(nameof(SpeedMenuVisibility));
            }
        }

        private void AddSelectionSelectedEvent()
        {
            // Subscribes this instance to SelectionSelectedChange messages. The explicit Action
            // cast picks the generic Register overload that carries the item list.
            Messenger.Default.Register(this, TimeLineTokenType.SelectionSelectedChange,
                (Action<IList<ITrackItem>>)OnSelectionSelectedChange);
        }

        /// <summary>
        /// The speed menu is shown only when exactly one item is selected, that item is a Clip or
        /// Video, and it is a TrackItemBaseModel whose IsNotFound is false. In every other case,
        /// including empty or multiple selections, the menu is collapsed.
        /// </summary>
        private void OnSelectionSelectedChange(IList<ITrackItem> selectTrackItems)
        {
            Visibility visibility = Visibility.Collapsed;
            if (selectTrackItems.Count == 1)
            {
                var firstTrackItem = selectTrackItems.First();
                if (firstTrackItem.TrackItemType == TrackItemType.Clip || firstTrackItem.TrackItemType == TrackItemType.Video)
                {
                    if (firstTrackItem is TrackItemBaseModel trackItemBase && !trackItemBase.IsNotFound)
                    {
                        visibility = Visibility.Visible;
                    }
                }
            }

            SpeedMenuVisibility = visibility;
        }

        #endregion

        #region 监听特效准备添加事件

        /// <summary>
        /// Only the first material of type Effect in the list is used. If the list has no effect
        /// material, nothing is added.
        /// </summary>
        private void OnPrepareEffectAddAction(List<MaterialModel> list)
        {
            var effectMaterial = list.FirstOrDefault(data => data._Type == MaterialType.Effect);
            if (effectMaterial == null)
            {
                return;
            }
            // New effects start at the current play line frame, converted to an int frame index
            // for the DTO.
            var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            var batchAddEffectTrackItemDto = new BatchAddEffectTrackItemDto
            {
                BeginTime = beginTime,
                Material = effectMaterial,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds()
            };
            ServiceFactory.Instance.EffectTrackItemService.BatchAdd(batchAddEffectTrackItemDto);
        }

        #endregion

        private void UpdateEffectsTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            // Effect items carry their times in an AddFilterContent. Any other element type is
            // ignored.
            if (!(updateBeginEndTimeEntity.Element is AddFilterContent trackItem))
            {
                return;
            }

            // In and Out are passed as the source start and end strings, so they update the source
            // range only when they hold integers.
            UpdateTrackItemBeginEndTime(trackItem.TrackID, trackItem.ID, trackItem.BeginTime, trackItem.EndTime,
                trackItem.In, trackItem.Out);
        }



        /// <summary>
        /// Attaches an effect to an existing clip. The item is found by the payload's TrackID and
        /// then ClipID, and the call returns without change if either lookup fails.
        /// </summary>
        private void DoAddClipEffect(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent addFilterContent))
            {
                return;
            }
            var videoTrackItem = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == addFilterContent.TrackID)?.TrackItems
                .FirstOrDefault(s => s.Id == addFilterContent.ClipID);
            if (videoTrackItem == null)
            {
                return;
            }
            AddTrackItemEffects(videoTrackItem, addFilterContent);
        }


        private void DoAddTrackEffect(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent addFilterContent))
            {
                return;
            }
            // The payload is converted to an effect item using the tick model's FramePerUnit. The
            // conversion happens before the track lookup, so it runs even when the track is
            // missing.
            var effectTrackItem = EffectTrackItemModel.ConvertToEffectTrackItemModel(addFilterContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);
            var trackItems = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == addFilterContent.TrackID)?.TrackItems;
            // If no track matches TrackID, the new item is dropped without error.
            trackItems?.Add(effectTrackItem);
            // CanDisplayTick is re-notified after each call, whether or not the item was added.
            OnPropertyChanged(nameof(CanDisplayTick));
        }
    }
}
