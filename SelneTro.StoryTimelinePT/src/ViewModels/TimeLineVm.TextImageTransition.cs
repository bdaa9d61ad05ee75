/*
 * Handles the timeline view model's select-all, track locking, copy/paste, and the adding,
 * removing and retiming of text, image and transition clips. User actions such as commands and
 * material-drop callbacks build a DTO or id list and hand it to a service taken from the
 * ServiceFactory singleton. The Do* handlers take incoming track events and change the view
 * model's own collections: they find a track by id among GetTracksExcludePlaceholderTrack, add or
 * remove an item, then raise CanDisplayTick. Begin/end updates for every clip kind are funnelled
 * into UpdateTrackItemBeginEndTime. Transition add and apply-to-selected share one validation
 * step, which shows error dialogs and produces the clip ids to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Track;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;
using Newtonsoft.Json;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    /// <summary>
    /// 时间轴 TimeLine视图模型
    /// </summary>
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        #region public property

        /// <summary>
        /// 添加多选功能
        /// </summary>
        private void SelectAllCmdHandler()
        {
            // Only items on unlocked tracks, placeholder track excluded, are gathered, so items on
            // a locked track are never part of select-all.
            var allTrackItems = new List<ISelectable>();
            GetTracksExcludePlaceholderTrack()
                .Where(t => !t.IsLocked)
                .ToList()
                .ForEach(s => allTrackItems.AddRange(s.TrackItems));

            SingletonBase<ServiceFactory>.Instance.SelectionService.SelectAll(allTrackItems);
        }

        #endregion public property

        #region LockedTrack

        /// <summary>
        /// A new RelayCommand instance is created each time this property is read.
        /// </summary>
        public ICommand LockedTrackCmd => new RelayCommand<object>(LockedTrackCmdHandler);

        private void LockedTrackCmdHandler(object parameter)
        {
            // The parameter is expected to be a track id; it is matched through ToString, so a
            // null parameter would throw here.
            var targetTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(t => (t.Id == parameter.ToString()));
            if (targetTrack == null)
            {
                return;
            }

            // The track's current IsLocked value is passed in, and IsLocked is read again after
            // the call, so the analytics event recorded below reflects whatever state the track
            // has once the service returns.
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.LockTrack(targetTrack.Id, targetTrack.IsLocked);

            if (targetTrack.IsLocked)
            {
                _gAService.RecordBehavior(new LockTrackGaModel());
            }
            else
            {
                _gAService.RecordBehavior(new UnLockTrackGaModel());
            }
        }

        #endregion LockedTrack

        #region CopyPaste

        public ICommand CopyCmd => new RelayCommand(TrackCopyCmdHandler);

        private void TrackCopyCmdHandler()
        {
            // The whole Tracks collection is handed over; what is actually copied is decided
            // inside the service.
            SingletonBase<ServiceFactory>.Instance.CopyPasteService.Copy(Tracks);
        }

        /// <summary>
        /// The can-execute check asks the service whether a copy exists, so paste stays disabled
        /// until something has been copied.
        /// </summary>
        public ICommand PasteCmd => new RelayCommand(TrackPasteCmdHandler, PasteCmdCanExecute);

        private void TrackPasteCmdHandler()
        {
            SingletonBase<ServiceFactory>.Instance.CopyPasteService.Paste();
        }

        private bool PasteCmdCanExecute()
        {
            return SingletonBase<ServiceFactory>.Instance.CopyPasteService.ExistsCopy();
        }

        #endregion CopyPaste

        #region TextTrack

        private void OnPrepareTextAddAction(List<MaterialModel> list)
        {
            // Only text materials are taken; other material types in the same list are left to the
            // other prepare handlers.
            var texts = list.Where(data => data._Type == MaterialType.Text).ToList();
            if (texts.Count == 0)
            {
                return;
            }

            // Stays empty unless a video-text template is present and an unlocked main video track
            // exists; the empty id is passed on as is.
            string targetTrackId = string.Empty;

            //有视频文本模板素材时，添加到主轨视频轨的进度条指针所到的位置
            if (texts.Any(t => t.IsVideoText()))
            {
                var mainVideoTrackModel = GetTracksExcludePlaceholderTrack().FirstOrDefault(s =>
                    s.IsMain && s.TrackType == TrackType.Video && !s.IsLocked);
                if (mainVideoTrackModel != null)
                {
                    targetTrackId = mainVideoTrackModel.Id;
                }
            }

            // The play-line position, cast to int, is the start frame used for all texts added in
            // this batch.
            int beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;

            BatchAddTextTrackItemDto dto = new BatchAddTextTrackItemDto
            {
                TrackId = targetTrackId,
                Materials = texts,
                BeginTime = beginTime,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Empty)
            };
            SingletonBase<ServiceFactory>.Instance.TextTrackItemService.BatchAdd(dto);
        }

        private void UpdateTextTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            // Elements that are not AddClipContent are ignored.
            if (!(updateBeginEndTimeEntity.Element is AddClipContent textTrackItem))
            {
                return;
            }

            // Forwards both the timeline placement (BeginTime/EndTime) and the source trim points
            // (In/Out).
            UpdateTrackItemBeginEndTime(textTrackItem.TrackID, textTrackItem.ID, textTrackItem.BeginTime,
                textTrackItem.EndTime, textTrackItem.In, textTrackItem.Out);
        }

        private void DoTextAdd(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is TextAddEntity textAddEntity))
            {
                return;
            }

            // Conversion uses the current frames-per-unit scale, so positions match the zoom level
            // at the time the event arrives.
            TextTrackItemModel trackItem =
                TextTrackItemModel.ConvertToTextTrackItemModel(textAddEntity, TrackTimeTickModel.FramePerUnit,TrackTimeTickModel);

            // If no track has the clip's track id, the item is dropped, yet CanDisplayTick is
            // still raised below.
            GetTracksExcludePlaceholderTrack()
                .FirstOrDefault(s => s.Id == textAddEntity.ClipContent.TrackID)
                ?.TrackItems.Add(trackItem);

            OnPropertyChanged("CanDisplayTick");
        }

        private void DoTextDelete(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is TextAddEntity textAddEntity))
            {
                return;
            }

            // Both track and item are matched by id; if either is missing the method returns
            // without raising a change.
            TrackBaseModel track = GetTracksExcludePlaceholderTrack()
                .FirstOrDefault(s => s.Id == textAddEntity.ClipContent.TrackID);

            TrackItemBaseModel trackItemModel =
                track?.TrackItems.FirstOrDefault(s => s.Id == textAddEntity.ClipContent.ID);

            if (trackItemModel == null)
            {
                return;
            }

            track.TrackItems.Remove(trackItemModel);

            OnPropertyChanged("CanDisplayTick");
        }

        #endregion TextTrack

        #region PictureTrack

        private void OnPrepareImageAddAction(List<MaterialModel> list)
        {
            // Only media materials whose category is Pictures count as images.
            var pictures = list.Where(data => data._Type == MaterialType.Media && data.Category == MediaType.Pictures)
                .ToList();
            if (pictures.Count == 0)
            {
                return;
            }

            // Unlike text, images always go to the main video track; with no such track, or a
            // locked one, nothing is added.
            var mainVideoTrackModel =
                GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsMain && s.TrackType == TrackType.Video);
            if (mainVideoTrackModel == null)
            {
                return;
            }

            if (mainVideoTrackModel.IsLocked)
            {
                return;
            }

            int beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;

            BatchAddImageTrackItemDto dto = new BatchAddImageTrackItemDto
            {
                Materials = pictures,
                TrackId = mainVideoTrackModel.Id,
                BeginTime = beginTime,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Empty)
            };
            SingletonBase<ServiceFactory>.Instance.ImageTrackItemService.BatchAdd(dto);
        }

        private void DoAddImageClip(AddClipContent clipContent)
        {
            var pictureTrack = GetTracksExcludePlaceholderTrack()
                .FirstOrDefault(s => s.Id == clipContent.TrackID);

            if (pictureTrack == null)
            {
                return;
            }

            // Converted with the current frames-per-unit scale, like text items.
            ImageTrackItemModel trackItem =
                ImageTrackItemModel.ConvertToImageTrackItemModel(clipContent, TrackTimeTickModel.FramePerUnit,TrackTimeTickModel);
            // The track id is set from the matched track after conversion, overriding whatever the
            // converter assigned.
            trackItem.TrackId = pictureTrack.Id;
            pictureTrack.TrackItems.Add(trackItem);

            OnPropertyChanged("CanDisplayTick");
        }

        private void DoDeleteImageClip(AddClipContent clipContent)
        {
            var pictureTrack = GetTracksExcludePlaceholderTrack()
                .FirstOrDefault(s => s.Id == clipContent.TrackID);

            // A missing track or missing item both end here, leaving the collection unchanged.
            var imageTrackItemModel =
                pictureTrack?.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID);
            if (imageTrackItemModel == null)
            {
                return;
            }

            pictureTrack.TrackItems.Remove(imageTrackItemModel);

            OnPropertyChanged("CanDisplayTick");
        }

        private void UpdateImageTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            if (!(updateBeginEndTimeEntity.Element is AddClipContent imageTrackItem))
            {
                // Image clips share the AddClipContent shape with text clips, so the same type
                // check and forwarding apply.
                return;
            }

            UpdateTrackItemBeginEndTime(imageTrackItem.TrackID, imageTrackItem.ID, imageTrackItem.BeginTime,
                imageTrackItem.EndTime, imageTrackItem.In, imageTrackItem.Out);
        }

        #endregion PictureTrack

        #region TransitionTrack

        /// <summary>
        /// Returns false after showing an error dialog when the selection cannot take a transition;
        /// the out list is always assigned, empty on failure.
        /// </summary>
        private bool CheckCanPlusAddApplySelectedTransition(out List<string> selectedTrackItemIds)
        {
            selectedTrackItemIds = new List<string>();

            IDialogService dialog = Application.Current.GetService<IDialogService>();
            DialogOptions messageOptions = new DialogOptions
            {
                DialogTitle = "Error",
                Buttons = ButtonType.OK
            };

            //1、未选中素材
            var selectedTrackItems = SingletonBase<ServiceFactory>.Instance.SelectionService.GetSelected();
            if (selectedTrackItems.Count == 0)
            {
                messageOptions.DialogMessage = LanguageExtend._T("TransitionTrackItem_Select_Clip_Message");
                dialog.ShowMessageDialog(messageOptions);

                return false;
            }

            // The main track is recognised by the literal id "Track1", not by IsMain; selected
            // objects that are not TrackItemBaseModel are dropped too.
            var mainTrackSelectedTrackItem = selectedTrackItems.OfType<TrackItemBaseModel>()
                .Where(t => t.TrackId == "Track1");
            if (mainTrackSelectedTrackItem.Count() == 0)
            {
                messageOptions.DialogMessage = LanguageExtend._T("TransitionTrackItem_Cannot_Apply_Subtracks_Message");
                dialog.ShowMessageDialog(messageOptions);

                return false;
            }

            //2、如果选中过渡，则加入过渡的第一个片段
            if (mainTrackSelectedTrackItem.Any(t => t.TrackItemType == TrackItemType.Transition))
            {
                // For each selected transition, its first clip id is added so that clip is
                // targeted again.
                var selectedTransitions = mainTrackSelectedTrackItem.Where(t => t.TrackItemType == TrackItemType.Transition);
                foreach (var transitionTrackItem in selectedTransitions.Cast<TransitionTrackItemModel>())
                {
                    selectedTrackItemIds.Add(transitionTrackItem.FirstTrackItemId);
                }
            }
            //3、如果未选中过渡且只选中一个片段，则判断其后是否有紧接的片段
            else if (mainTrackSelectedTrackItem.Count() == 1)
            {
                var trackItem = mainTrackSelectedTrackItem.First();
                // Searches Tracks directly rather than the placeholder-excluding list.
                var track = Tracks.FirstOrDefault(t => t.Id == trackItem.TrackId);
                var secondTrackItem =
                    track?.TrackItems.FirstOrDefault(
                        t => t.TrackStartFrameIndex == trackItem.TrackEndFrameIndex + 1);

                if (secondTrackItem == null)
                {
                    messageOptions.DialogMessage = LanguageExtend._T("TransitionTrackItem_No_Continues_Clip_Message");
                    dialog.ShowMessageDialog(messageOptions);

                    return false;
                }
            }

            // Every selected non-transition clip is then added, so a clip picked both directly and
            // through a transition appears twice.
            selectedTrackItemIds.AddRange(mainTrackSelectedTrackItem.Where(t => !(t.TrackItemType == TrackItemType.Transition)).Select(t => t.Id));

            // Removes those duplicates while keeping first-seen order.
            selectedTrackItemIds = selectedTrackItemIds.Distinct().ToList();

            return true;
        }

        private void OnPrepareTransitionAddAction(List<MaterialModel> list)
        {
            // Only the first transition material in the list is used; further ones are ignored.
            var transition = list.FirstOrDefault(data => data._Type == MaterialType.Transition);
            if (transition == null)
            {
                return;
            }

            List<string> selectedTrackItemIds;
            // On failure the validation has already shown its dialog, so this just stops.
            if (!CheckCanPlusAddApplySelectedTransition(out selectedTrackItemIds))
            {
                return;
            }

            BatchAddTransitionTrackItemDto dto = new BatchAddTransitionTrackItemDto
            {
                Material = transition,
                ClipIds = selectedTrackItemIds
            };
            SingletonBase<ServiceFactory>.Instance.TransitionTrackItemService.BatchAdd(dto);
        }

        private void UpdateTransitionTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            // Transitions carry TransitionContent rather than AddClipContent, hence the separate
            // handler.
            if (!(updateBeginEndTimeEntity.Element is TransitionContent transitionTrackItem))
            {
                return;
            }

            UpdateTrackItemBeginEndTime(transitionTrackItem.TrackID, transitionTrackItem.ID,
                transitionTrackItem.BeginTime,
                transitionTrackItem.EndTime, transitionTrackItem.In, transitionTrackItem.Out);
        }

        private void DoTransitionAdd(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is TransitionChangeEntity transitionChangeEntity))
            {
                return;
            }

            // Unlike text and image items, the conversion takes no frame scale or tick model.
            TransitionTrackItemModel trackItem =
                TransitionTrackItemModel.ConvertToTransitionTrackItemModel(transitionChangeEntity);

            // The target track is found from the converted item's TrackId rather than from the
            // event's content.
            GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == trackItem.TrackId)?.TrackItems.Add(trackItem);

            OnPropertyChanged("CanDisplayTick");
        }

        private void DoTransitionDelete(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is TransitionChangeEntity transitionChangeEntity))
            {
                return;
            }

            // Lookup uses the ids from the event's TransitionContent; a missing track or item
            // leaves everything untouched.
            TrackBaseModel track = GetTracksExcludePlaceholderTrack()
                .FirstOrDefault(s => s.Id == transitionChangeEntity.TransitionContent.TrackID);

            TrackItemBaseModel trackItemModel =
                track?.TrackItems.FirstOrDefault(s => s.Id == transitionChangeEntity.TransitionContent.ID);

            if (trackItemModel == null)
            {
                return;
            }

            track.TrackItems.Remove(trackItemModel);

            OnPropertyChanged("CanDisplayTick");
        }

        private void OnTransitionApplySelectedAction(IList<MaterialModel> list)
        {
            // A count other than one is only logged; execution continues and FirstOrDefault passes
            // the first material, or null for an empty list.
            if (list.Count != 1)
            {
                _logger.Log(LogType.Error, "transition apply to selected err:selected transition is not 1");
            }

            List<string> selectedTrackItemIds;
            if (!CheckCanPlusAddApplySelectedTransition(out selectedTrackItemIds))
            {
                return;
            }

            SingletonBase<ServiceFactory>.Instance.TransitionTrackItemService.ApplyToSelected(selectedTrackItemIds,
                list.FirstOrDefault());
        }

        private void OnTransitionApplyToAllAction(IList<MaterialModel> list)
        {
            // No selection validation happens here, because the transition applies to all clips
            // rather than to the selection.
            if (list.Count != 1)
            {
                _logger.Log(LogType.Error, "transition apply to selected err:selected transition is not 1");
            }

            // Same as above: the first material, or null for an empty list, is what the service
            // receives.
            SingletonBase<ServiceFactory>.Instance.TransitionTrackItemService.ApplyToAll(list.FirstOrDefault());
        }

        #endregion TransitionTrack
    }
}
