/*
 * Turns dropped materials into batch-add requests and mirrors element and audio clip and track
 * events from the services into the Tracks collection. Add requests go to ServiceFactory services,
 * carrying the play-line frame and the ids of the selected items. The matching Do* event handlers
 * then look up the target track by id among the non-placeholder tracks and add or remove item
 * models. The Tracks setter wires collection-change notifications, so the add-track and
 * delete-track enable flags, whose checks compare track counts with maximums, are re-read whenever
 * tracks change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Track;
using SelneTro.Models;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.Model.ProfessionalTrack;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.StoryTimelinePT.Cache.Audio;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using SelneTro.UICommon.Dialog;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        #region 添加素材
        /// <summary>
        /// Keeps only element materials and returns when there are none. Otherwise it builds one
        /// batch request starting at the play-line frame, with the selected element item ids, and
        /// hands it to the element track item service.
        /// </summary>
        private void OnPrepareElementAddAction(List<MaterialModel> list)
        {
            var materials = list.Where(data => data._Type == MaterialType.Element).ToList();
            if (materials.Count == 0)
            {
                return;
            }
            // The cast truncates a fractional play-line position, e.g. 12.7 becomes frame 12.
            var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            BatchAddElementTrackItemDto batchAdd = new BatchAddElementTrackItemDto()
            {
                Materials = materials,
                BeginTime = beginTime,
                SelectedTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Element),
            };

            SingletonBase<ServiceFactory>.Instance.ElementTrackItemService.BatchAdd(batchAdd);
        }

        /// <summary>
        /// Events whose Element is not an AddClipContent are ignored. Otherwise track id, item id,
        /// begin/end and in/out are forwarded unchanged to the shared UpdateTrackItemBeginEndTime.
        /// </summary>
        private void UpdateAnimationTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            var data = updateBeginEndTimeEntity.Element as AddClipContent;
            if (data == null) return;
            UpdateTrackItemBeginEndTime(data.TrackID, data.ID, data.BeginTime, data.EndTime, data.In, data.Out);
        }

        /// <summary>
        /// Converts the clip content with the timeline's frame-per-unit scale and appends it to the
        /// track whose Id equals TrackID. If no track matches, the null-conditional skips the add
        /// silently, yet CanDisplayTick is still notified.
        /// </summary>
        private void DoAnimationAdd(ProfessionalTrackEventEntity entity)
        {
            var clipContent = entity.EventData as AddClipContent;
            if (clipContent == null)
            {
                return;
            }
            // 转换
            var elementTrackItemModel = ElementTrackItemModel.ConvertToElementTrackItemModel(clipContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);
            // 加入
            GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID)?.TrackItems.Add(elementTrackItemModel);
            // The number of items changed, so anything bound to CanDisplayTick must re-read it.
            this.OnPropertyChanged(nameof(CanDisplayTick));
        }

        #endregion

        #region 删除素材
        /// <summary>
        /// Finds the track by TrackID and then the item by ID. A missing track yields a null item
        /// through the null-conditional, so one check covers both cases and track is known to be
        /// non-null when Remove runs.
        /// </summary>
        private void DoAnimationDelete(ProfessionalTrackEventEntity entity)
        {
            var clipContent = entity.EventData as AddClipContent;
            if (clipContent == null)
            {
                return;
            }
            // 转换
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            var delTrackItemModel = track?.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID);
            if (delTrackItemModel == null)
            {
                return;
            }

            track.TrackItems.Remove(delTrackItemModel);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        #endregion

        #region 音频操作
        /// <summary>
        /// Keeps only audio materials and returns when there are none. It also gives up when no
        /// audio track is free to receive them, as decided below.
        /// </summary>
        private void OnPrepareAudioAddAction(List<MaterialModel> list)
        {
            var materials = list.Where(data => data._Type == MaterialType.Audio).ToList();
            if (materials.Count == 0)
            {
                return;
            }

            var trackModels = this.GetTracksExcludePlaceholderTrack().Where(s => s.TrackType == TrackType.Audio).ToList();
            // 未上锁的轨道
            var lastUnLockTrack = trackModels.Where(s => s.IsLocked == false).OrderBy(s => s.Index).FirstOrDefault();
            var trackCount = trackModels.Count;
            // Aborts only when every audio track is locked and the count already equals the
            // service maximum. With all tracks locked but fewer than the maximum, the request
            // still goes ahead.
            if (lastUnLockTrack == null && trackCount == SingletonBase<ServiceFactory>.Instance.AudioTrackService.GetMaxCount())
            {
                return;
            }

            var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;
            BatchAddAudioTrackItemDto batchAddAudioTrackItemDto = new BatchAddAudioTrackItemDto()
            {
                Materials = materials,
                BeginTime = beginTime,
                SelectedAudioTrackItemsIds = GetSelectedTrackItemsIds(TrackItemType.Audio),
            };
            SingletonBase<ServiceFactory>.Instance.AudioTrackItemService.BatchAdd(batchAddAudioTrackItemDto);
        }
        /// <summary>
        /// First applies the shared timing update, then refreshes the audio-specific speed,
        /// direction and source-range fields on the matching AudioTrackItemModel, if one exists.
        /// </summary>
        private void UpdateAudioTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            var clipContent = updateBeginEndTimeEntity.Element as AddClipContent;
            if (clipContent == null) return;
            UpdateTrackItemBeginEndTime(clipContent.TrackID, clipContent.ID, clipContent.BeginTime, clipContent.EndTime, clipContent.In, clipContent.Out);
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            var trackItem = track?.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID) as AudioTrackItemModel;
            if (trackItem != null)
            {
                //未变化 固定速度 可变速度 都有这个
                if (clipContent.SourceSpeedTotalFrames != 0)
                {
                    // A zero SourceSpeedTotalFrames is treated as not supplied, so the item keeps
                    // its previous total.
                    trackItem.SourceTotalFrames = clipContent.SourceSpeedTotalFrames;
                }
                trackItem.SourceSpeed = SpeedUtil.GetSpeedValue(clipContent.Resource);
                trackItem.IsReverse = SelneTro.UICommon.Unitity.Speed.SpeedUtil.GetIsReverse(clipContent.Resource);
                // For reversed audio the source range is mirrored against the total length, e.g.
                // total 100, start 10, end 30 becomes start 70, end 90.
                if (trackItem.IsReverse)
                {
                    // Start and end are copied into locals first because each new value depends on
                    // the old value of the other field.
                    var total = trackItem.SourceTotalFrames;
                    var start = trackItem.SourceStartFrameIndex;
                    var end = trackItem.SourceEndFrameIndex;
                    trackItem.SourceStartFrameIndex = total - end;
                    trackItem.SourceEndFrameIndex = total - start;
                }

                // 刷新显示
                trackItem.DisplayStartWidth = TrackTimeTickModel.DisplayStartWidth;
                // The display window is copied from the tick model before
                // RefreshDisplayThumbImages, so the refresh works with the timeline's current
                // visible range.
                trackItem.DisplayWidth = TrackTimeTickModel.DisplayWidth;
                trackItem.RefreshDisplayThumbImages();
            }
        }

        /// <summary>
        /// Unlike the element add, this returns early when no track matches TrackID, so
        /// CanDisplayTick is not notified in that case.
        /// </summary>
        private void DoAddAudioClip(ProfessionalTrackEventEntity entity)
        {
            var clipContent = entity.EventData as AddClipContent;
            if (clipContent == null)
            {
                return;
            }
            // 转换
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            if (track == null)
            {
                return;
            }

            // The model gets its display window and refreshed thumbnails before it is added to the
            // track, so it has them from its first appearance in the collection.
            var audioTrackItemModel = AudioTrackItemModel.ConvertToTrackItemModel(clipContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);
            // 刷新显示
            audioTrackItemModel.DisplayStartWidth = TrackTimeTickModel.DisplayStartWidth;
            audioTrackItemModel.DisplayWidth = TrackTimeTickModel.DisplayWidth;
            audioTrackItemModel.RefreshDisplayThumbImages();
            // 加入
            track.TrackItems.Add(audioTrackItemModel);
            OnPropertyChanged(nameof(CanDisplayTick));
        }

        /// <summary>
        /// Finds the item the same way as the element delete. For audio items it also releases
        /// their cached thumbnail image before removing them from the track.
        /// </summary>
        private void DoAudioDelete(ProfessionalTrackEventEntity entity)
        {
            var clipContent = entity.EventData as AddClipContent;
            if (clipContent == null)
            {
                return;
            }

            // 转换
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            var delTrackItemModel = track?.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID);
            if (delTrackItemModel == null)
            {
                return;
            }

            if (delTrackItemModel is AudioTrackItemModel trackItemModel)
            {
                // 释放缓存
                var audioThumbImageParamDto = AudioThumbImageParam.CreateAudioThumbImageParamDto(trackItemModel);
                SingletonBase<AudioImageCache>.Instance.DisposeThumbImage(audioThumbImageParamDto);
            }

            track.TrackItems.Remove(delTrackItemModel);
            OnPropertyChanged(nameof(CanDisplayTick));
        }
        #endregion

        /// <summary>
        /// Each assignment subscribes Tracks_CollectionChanged to the newly set collection. Items
        /// already in it at that point get no PropertyChanged hookup, because only the NewItems of
        /// later changes are wired.
        /// </summary>
        public ObservableCollection<TrackBaseModel> Tracks
        {
            get { return _tracks; }
            set
            {
                SetProperty(ref _tracks, value);
                Tracks.CollectionChanged += Tracks_CollectionChanged;
            }
        }

        /// <summary>
        /// 不包含占位轨道
        /// </summary>
        /// <returns></returns>
        public List<TrackBaseModel> GetTracksExcludePlaceholderTrack()
        {
            // Returns a new list on every call. Adding to or removing from the result never
            // changes Tracks, although the track objects in it are shared.
            return Tracks.Where(t => t.PlaceholderTrack==false).ToList();
        }


        /// <summary>
        /// Subscribes every added item that implements INotifyPropertyChanged, so that changes on a
        /// track re-evaluate the delete-button state. A change without NewItems, such as a removal,
        /// only re-raises the two button flags.
        /// </summary>
        private void Tracks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    var notifyPropertyChanged = newItem as INotifyPropertyChanged;
                    if (notifyPropertyChanged != null)
                        notifyPropertyChanged.PropertyChanged += NotifyPropertyChanged_PropertyChanged;
                }
            }

            // 检查按钮状态
            this.OnPropertyChanged(nameof(this.IsEnabledDeleteTrackItem));
            this.OnPropertyChanged(nameof(this.IsEnabledAddTrackItem));
        }

        /// <summary>
        /// Any property change on a subscribed track may alter selection or lock state, which
        /// CanDeleteSelectedTrackCmd depends on.
        /// </summary>
        void NotifyPropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.IsEnabledDeleteTrackItem));
        }
        /// <summary>
        /// Sets IsVisibFor to Visible, then counts the items across all non-placeholder tracks.
        /// Both outcomes of the count assign Collapsed.
        /// </summary>
        void CollectionChanged()
        {
            IsVisibFor = Visibility.Visible;
            int all = 0;
            foreach (var item in GetTracksExcludePlaceholderTrack())
            {
                all += item.TrackItems.Count();
            }
            if (all == 0)
            {
                //如果轨道为空 
                IsVisibFor = Visibility.Collapsed;

            }
            else
            {
                IsVisibFor = Visibility.Collapsed;

            }

        }
        //排除占位轨道
        private int TracksOnTrackBaseModelsum
        {
            // Sums item counts over real tracks only, so placeholder tracks never make the
            // timeline count as non-empty.
            get
            {
                int all = 0;
                foreach (var item in GetTracksExcludePlaceholderTrack())
                {
                    all += item.TrackItems.Count();
                }
                return all;

            }
        }
        /// <summary>
        /// The getter does not read _isVisibFor. While isChangeIsVisibFor is false it returns
        /// Visible only when the real tracks hold no items. In every other case it returns
        /// Collapsed.
        /// </summary>
        public Visibility IsVisibFor
        {
            get
            {
                if (isChangeIsVisibFor == false)
                {
                    if (TracksOnTrackBaseModelsum == 0)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;

                    }
                }
                return Visibility.Collapsed;
            }
            set
            {
                // The value is stored in _isVisibFor, but reads of IsVisibFor always come from the
                // computed getter above.
                SetProperty(ref _isVisibFor, value);
            }
        }

        #region 添加轨道

        public ICommand AddMaterialTrackCmd
        {
            // A new RelayCommand is created on every read of this property.
            get { return new RelayCommand(AddMaterialTrackCmdHandler, CanAddMaterialTrackCmdHandler); }
        }

        bool CanAddMaterialTrackCmdHandler()
        {
            // Only non-placeholder material tracks count against MaxMaterialTrackCount, e.g. with
            // a maximum of 3 and 3 existing tracks the command is disabled.
            return GetTracksExcludePlaceholderTrack().Count(s => s.TrackType == TrackType.Material) < MaxMaterialTrackCount;
        }

        void AddMaterialTrackCmdHandler()
        {
            SingletonBase<ServiceFactory>.Instance.MaterialTrackService.Add();
            // The analytics event is recorded after the service call returns.
            _gAService.RecordBehavior(new AddVideoTrackGaModel());
        }

        public ICommand AddAudioTrackCmd
        {
            get { return new RelayCommand(AddAudioTrackCmdHandler, CanAddAudioTrackCmdHandler); }
        }

        bool CanAddAudioTrackCmdHandler()
        {
            // Only non-placeholder audio tracks are counted against MaxAudioTrackCount.
            return GetTracksExcludePlaceholderTrack().Count(s => s.TrackType == TrackType.Audio) < MaxAudioTrackCount;
        }

        void AddAudioTrackCmdHandler()
        {
            SingletonBase<ServiceFactory>.Instance.AudioTrackService.Add();
            _gAService.RecordBehavior(new AddAudioTrackGaModel());

        }

        #endregion

        #region 删除轨道

        public ICommand DeleteEmptyTrackCmd
        {
            get { return new RelayCommand(DeleteEmptyTrackCmdHandler, CanDeleteEmptyTrackCmdHandler); }
        }

        bool CanDeleteEmptyTrackCmdHandler()
        {
            return SingletonBase<ServiceFactory>.Instance.TrackCommandService.CanDeleteEmptyTrack();
        }

        void DeleteEmptyTrackCmdHandler()
        {
            // Keeps only selected objects that are track items and passes their ids. Selected
            // tracks and other selection entries are dropped here.
            string[] selectTrackItemIds = SingletonBase<ServiceFactory>.Instance.SelectionService.GetSelected()
                                                                       .Where(s => s is TrackItemBaseModel)
                                                                       .Cast<TrackItemBaseModel>()
                                                                       .Select(s => s.Id)
                                                                       .ToArray();
            
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.DeleteEmptyTrack(selectTrackItemIds);

            _gAService.RecordBehavior(new DeleteEmptyTrackGaModel());
        }

        public ICommand DeleteSelectedTrackCmd
        {
            get { return new RelayCommand(DeleteDeleteSelectedTrackCmd, CanDeleteSelectedTrackCmd); }
        }

        bool CanDeleteSelectedTrackCmd()
        {
            // Considers only the first track that is both selected and unlocked. With none, both
            // pattern checks below fail and the result is false.
            var selectTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsSelected && s.IsLocked == false);
            if (selectTrack is { TrackType: TrackType.Audio })
            {
                // The audio track with id "AudioTrack0" can never be deleted this way. Any other
                // audio track may be deleted regardless of IsMain.
                return selectTrack.Id != "AudioTrack0";
            }

            // For non-audio tracks, the main track is protected.
            return selectTrack is { IsMain: false };
        }

        void DeleteDeleteSelectedTrackCmd()
        {
            var track = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsSelected && s.IsLocked == false);
            if (track == null)
            {
                return;
            }

            // Confirmation is asked only when the track still holds items. An empty track is
            // deleted directly.
            if (track.TrackItems.Count > 0)
            {
                var service = Application.Current.GetService<IDialogService>();
                DialogOptions op = new DialogOptions()
                {
                    DialogTitle = LanguageExtend._T("TimeLineView_Delete_Selected_Dialog_Title"),
                    Buttons = ButtonType.CancelOkButton,
                    DialogMessage = LanguageExtend._T("TimeLineView_Delete_Selected_Dialog_Message"),
                };
                var result = service.ShowMessageDialog(op);
                // The dialog result is a nullable bool, so cancel and closing the dialog without
                // choosing both abort the delete.
                if (result != true)
                {
                    return;
                }
            }

            SingletonBase<ServiceFactory>.Instance.TrackCommandService.DeleteSelectedTrack(track.Id);
            _gAService.RecordBehavior(new DeleteSelectedTrack());
        }

        /// <summary>
        /// Recomputed on each read from both delete checks. Tracks_CollectionChanged and the track
        /// property-change handler raise notifications for it.
        /// </summary>
        public bool IsEnabledDeleteTrackItem
        {
            get
            {
                var deleteSelectedTrack = CanDeleteSelectedTrackCmd();
                var deleteEmptyTrack = CanDeleteEmptyTrackCmdHandler();
                return (deleteSelectedTrack || deleteEmptyTrack);
            }
        }

        /// <summary>
        /// True while at least one track type is still below its maximum count.
        /// </summary>
        public bool IsEnabledAddTrackItem
        {
            get
            {
                var material = CanAddMaterialTrackCmdHandler();
                var audio = CanAddAudioTrackCmdHandler();
                return (material || audio);
            }
        }

        /// <summary>
        /// Handles a track-deleted event. It tells the type-specific service to drop the track,
        /// removes the model from Tracks and re-appends the placeholder track.
        /// </summary>
        private void DoTrackDelete(ProfessionalTrackEventEntity entity)
        {
            var trackContent = entity.EventData as TrackContent;
            if (trackContent == null)
            {
                return;
            }
            // 转换
            var trackModel = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == trackContent.ID);
            if (trackModel == null)
            {
                return;
            }

            switch (trackModel.TrackType)
            {
                case TrackType.Audio:
                    SingletonBase<ServiceFactory>.Instance.AudioTrackService.DeleteTrackById(trackModel.Id);
                    break;
                case TrackType.Material:
                    SingletonBase<ServiceFactory>.Instance.MaterialTrackService.DeleteTrackById(trackModel.Id);
                    break;
                // Helper tracks have no service to notify but are still removed from Tracks below.
                case TrackType.Helper:
                    break;
                default:
                    // Any other track type stops the handler before the collection is changed.
                    throw new ArgumentOutOfRangeException();
            }

            // trackModel came from the filtered copy, but it is the same instance held in Tracks,
            // so Remove finds it.
            this.Tracks.Remove(trackModel);
            this.AppendPlaceholderTrack();
        }
        #endregion
    }
}
