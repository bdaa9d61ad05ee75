/*
 * Keeps the view model's observable Tracks collection in step with track and video-clip events,
 * and sets up and tears down the timeline view model. New tracks are first registered with the
 * audio or material track service from ServiceFactory, then added to Tracks, after which the
 * placeholder tracks are rebuilt. Video clip handlers look up their track by id among the
 * non-placeholder tracks only, so events for unknown tracks or items are silently dropped.
 * Reversed clips get their source frame range mirrored against the clip's total frame count. The
 * constructor builds the state that the Messenger handlers rely on before registering them, and
 * Dispose deletes the tracks from the services and unregisters those handlers.
 */
using MVVMLight.Messaging;
using SelneTro.GAService.ITF;
using SelneTro.GuideService.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.MessengerModel.Timeline;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Cache.Audio;
using SelneTro.StoryTimelinePT.Cache.Video;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using SelneTro.UICommon.EnumType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        /// <summary>
        /// 增加占位轨
        /// </summary>
        private void AppendPlaceholderTrack()
        {
            // 删除占位轨
            foreach (var track in Tracks.Where(t => t.PlaceholderTrack).ToList())
            {
                // Every placeholder is removed first, so the counts below include only real tracks
                // and at most one placeholder of each kind exists afterwards.
                Tracks.Remove(track);
            }

            // The new video placeholder is named after the next track number: with two real
            // material tracks it becomes "Track3".
            var nonPlaceholderTracksVideo = Tracks.Where(t => t is MaterialTrackModel).ToList();
            // Once the real material tracks reach MaxMaterialTrackCount, no video placeholder is
            // offered.
            if (nonPlaceholderTracksVideo.Count < MaxMaterialTrackCount)
            {
                // 增加视频轨占位符
                MaterialTrackModel placeholderVideoTrack = new MaterialTrackModel($"Track{nonPlaceholderTracksVideo.Count + 1}")
                {
                    PlaceholderTrack = true
                };
                // The video placeholder goes to the front of the collection, where new material
                // tracks are also inserted.
                Tracks.Insert(0, placeholderVideoTrack);
            }

            // The audio placeholder name uses the count without adding one, so one real audio
            // track gives "AudioTrack1".
            var nonPlaceholderTracksAudio = Tracks.Where(t => t is AudioTrackModel).ToList();
            if (nonPlaceholderTracksAudio.Count < MaxAudioTrackCount)
            {
                // 增加音频轨占位符
                AudioTrackModel placeholderAudioTrack = new AudioTrackModel($"AudioTrack{nonPlaceholderTracksAudio.Count}")
                {
                    PlaceholderTrack = true
                };
                // The audio placeholder is appended at the end, where new audio tracks are also
                // added.
                Tracks.Add(placeholderAudioTrack);
            }
        }

        /// <summary>
        /// 增加轨道
        /// </summary>
        /// <param name="entity"></param>
        private void DoTrackAdd(ProfessionalTrackEventEntity entity)
        {
            // Event data that is not a TrackContent is ignored.
            if (entity.EventData is TrackContent track)
            {
                // 音频轨
                if (track.IsAudio)
                {
                    // The limit is checked against the tracks the audio service holds, not against
                    // Tracks, so placeholders do not count toward it.
                    var audioTrackCount = ServiceFactory.Instance.AudioTrackService.GetAllTracks().Count;
                    if (audioTrackCount == MaxAudioTrackCount)
                    {
                        // At the limit the request is dropped with no feedback.
                        return;
                    }

                    // Audio indices follow all material track slots. For example, with
                    // MaxMaterialTrackCount 3 and one audio track already present, the new audio
                    // track gets index 4.
                    var audioIndex = MaxMaterialTrackCount + audioTrackCount;
                    var audioTrnackTrack = new AudioTrackModel(track.ID)
                    {
                        Index = audioIndex,
                        Name = track.ID,
                        IsLocked = track.IsLocked,
                    };
                    // The track is registered with the service before it appears in Tracks, so the
                    // next count already includes it.
                    ServiceFactory.Instance.AudioTrackService.AddTrack(audioTrnackTrack);
                    Tracks.Add(audioTrnackTrack);
                }
                else
                {
                    // Counted from the material track service, so placeholder tracks are not
                    // included.
                    var materialTrackCount = ServiceFactory.Instance.MaterialTrackService.GetAllTracks().Count;
                    if (materialTrackCount == MaxMaterialTrackCount)
                    {
                        return;
                    }

                    // Video indices count down from the top slot. With MaxMaterialTrackCount 3,
                    // the first track gets index 2, then 1, then 0.
                    var videoIndex = MaxMaterialTrackCount - 1 - materialTrackCount;
                    // Only the track whose ID is exactly "Track1" is marked as the main track.
                    // That flag is what OnPrepareVideoAddAction uses to choose its target.
                    var videoTrack = new MaterialTrackModel(track.ID)
                    {
                        Index = videoIndex,
                        IsMain = track.ID == "Track1",
                        Name = track.ID,
                        IsLocked = track.IsLocked,
                    };
                    ServiceFactory.Instance.MaterialTrackService.AddTrack(videoTrack);
                    // New video tracks go to the front of the collection, so the most recently
                    // added one comes first.
                    Tracks.Insert(0, videoTrack);
                }

                // Placeholders are rebuilt so that they stay at both ends and their names reflect
                // the new counts.
                this.AppendPlaceholderTrack();
            }
        }

        /// <summary>
        /// 是否可以时间轴刻度
        /// 当时间轴无素材时不需要展示时间轴刻度
        /// </summary>
        public bool CanDisplayTick => this.GetTracksExcludePlaceholderTrack().Any(s => s.TrackItems.Any());

        /// <summary>
        /// Adds dropped or chosen media to the main video track as one batch request to the video
        /// track item service.
        /// </summary>
        private void OnPrepareVideoAddAction(List<MaterialModel> list)
        {
            // Only local video materials are used. If the list holds nothing matching, the method
            // stops.
            var materialModels = list.Where(data => data._Type == MaterialType.Local &&
                                                    data.Category == MediaType.Videos).ToList();
            if (materialModels.Count == 0)
            {
                return;
            }

            // The target is always the main video track. Without one, or if that track is locked,
            // nothing is added.
            var track = this.GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.IsMain && s.TrackType == TrackType.Video);
            if (track == null)
            {
                return;
            }
            if (track.IsLocked)
            {
                return;
            }

            // Clips start at the current playhead frame, truncated to an int.
            var beginTime = (int)TrackTimeTickModel.PlayLineFrameIndex;

            // The current selection is passed along with the materials, and the service receives
            // everything in a single call.
            BatchAddVideoTrackItemDto dto = new BatchAddVideoTrackItemDto
            {
                Materials = materialModels,
                TrackId = track.Id,
                BeginTime = beginTime,
                SelectedTrackItemsIds = this.GetSelectedTrackItemsIds(),
            };

            ServiceFactory.Instance.VideoTrackItemService.BatchAdd(dto);
        }

        /// <summary>
        /// Applies a clip's new timing and speed to an existing video item on the timeline.
        /// </summary>
        private void UpdateVideoTrackItemBeginEndTime(UpdateBeginEndTimeEntity updateBeginEndTimeEntity)
        {
            // Only AddClipContent elements are handled, and only when both the track and a video
            // item with the clip's ID are found.
            if (!(updateBeginEndTimeEntity.Element is AddClipContent clipContent))
            {
                return;
            }

            TrackBaseModel track = (this.GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID));
            if (track == null)
            {
                return;
            }

            TrackItemBaseModel model = track.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID);
            if (!(model is VideoTrackItemModel videoTrackItemModel))
            {
                return;
            }
            // Speed and reverse are set before the frame range is recomputed, because
            // SetSourceStartEndFrameIndex reads IsReverse.
            videoTrackItemModel.SourceSpeed = SpeedUtil.GetSpeedValue(clipContent.Resource);
            videoTrackItemModel.IsReverse = SpeedUtil.GetIsReverse(clipContent.Resource);

            // The generic begin/end update runs first, so the reversal below works on the frame
            // indices as they stand after it.
            this.UpdateTrackItemBeginEndTime(clipContent.TrackID, clipContent.ID, clipContent.BeginTime, clipContent.EndTime, clipContent.In, clipContent.Out);
            this.SetSourceStartEndFrameIndex(clipContent, videoTrackItemModel);
        }

        /// <summary>
        /// Finalises an item's source frame range for playback direction, then refreshes its
        /// thumbnails at the current zoom.
        /// </summary>
        private void SetSourceStartEndFrameIndex(AddClipContent clipContent, VideoTrackItemModel model)
        {
            // A zero SourceSpeedTotalFrames leaves the item's existing total unchanged.
            if (clipContent.SourceSpeedTotalFrames != 0)
            {
                //默认素材初始速度的总帧数 
                model.SourceTotalFrames = clipContent.SourceSpeedTotalFrames;
            }
            // 开始帧和结束帧需要通过反转之后处理
            if (model.IsReverse)
            {
                // Mirrors the range against the total length. For a total of 100 with start 10 and
                // end 30, the new start is 70 and the new end is 90.
                var totalFrames = model.SourceTotalFrames;
                // 翻转后 视频的起始帧和终止位置发生变化 
                var inFrame = model.SourceStartFrameIndex;
                // Both old values are read before either is written, because each new bound
                // depends on the other old one.
                var outFrame = model.SourceEndFrameIndex;

                model.SourceStartFrameIndex = totalFrames - outFrame;
                model.SourceEndFrameIndex = totalFrames - inFrame;
            }

            // Display width is copied from the time tick model before the refresh, so thumbnails
            // are laid out for the current scale.
            model.DisplayWidth = this.TrackTimeTickModel.DisplayWidth;
            model.RefreshDisplayThumbImages();
        }

        /// <summary>
        /// Builds a video item from a clip-added event and places it on the matching real track.
        /// </summary>
        private void DoAddVideoClip(AddClipContent clipContent)
        {
            var trackBaseModel = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            if (trackBaseModel == null)
            {
                return;
            }

            // The conversion uses the current frames-per-unit and tick model, so the item is sized
            // for the present zoom level.
            VideoTrackItemModel videoTrackItemModel = VideoTrackItemModel.ConvertToVideoTrackItemModel(clipContent, TrackTimeTickModel.FramePerUnit, TrackTimeTickModel);
            // TrackId is taken from the track that was found, not from the clip content.
            videoTrackItemModel.TrackId = trackBaseModel.Id;

            this.SetSourceStartEndFrameIndex(clipContent, videoTrackItemModel);

            trackBaseModel.TrackItems.Add(videoTrackItemModel);
            // Raised because the first item on an empty timeline switches on the tick display.
            this.OnPropertyChanged(nameof(this.CanDisplayTick));
        }

        /// <summary>
        /// Removes a clip's item from its track. If either the track or the item is missing, the
        /// method returns through the null-conditional lookup.
        /// </summary>
        private void DoDeleteVideoClip(AddClipContent clipContent)
        {
            var trackBaseModel = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == clipContent.TrackID);
            var trackItemBaseModel = trackBaseModel?.TrackItems.FirstOrDefault(s => s.Id == clipContent.ID);
            if (trackItemBaseModel == null)
            {
                return;
            }

            if (trackItemBaseModel is VideoTrackItemModel videoTrackItemModel)
            {
                // For video items, both the video thumbnail cache and the audio thumbnail cache
                // entry built from the same item are released. Other item types are removed
                // without any cache release.
                VideoThumbImageCache.Instance.DisposeThumbImage(videoTrackItemModel.ThumbCacheId);

                AudioThumbImageParam audioThumbImageParam = AudioThumbImageParam.CreateAudioThumbImageParamDto(videoTrackItemModel);
                AudioImageCache.Instance.DisposeThumbImage(audioThumbImageParam);
            }

            trackBaseModel.TrackItems.Remove(trackItemBaseModel);
            // Raised so the tick display hides once the last item is gone.
            this.OnPropertyChanged(nameof(this.CanDisplayTick));
        }

        /// <summary>
        /// Mirrors a mute change onto the matching video item. Events for unknown tracks or for
        /// non-video items are ignored.
        /// </summary>
        private void DoAfterSetMediaMute(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AfterSetMediaMuteEntity afterSetMediaMuteEntity))
            {
                return;
            }

            TrackBaseModel track = this.GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == afterSetMediaMuteEntity.ClipContent.TrackID);
            TrackItemBaseModel model = track?.TrackItems.FirstOrDefault(s => s.Id == afterSetMediaMuteEntity.ClipContent.ID);
            if (!(model is VideoTrackItemModel videoTrackItemModel))
            {
                return;
            }
            videoTrackItemModel.IsClosedAudio = afterSetMediaMuteEntity.Mute;
        }

        /// <summary>
        /// Deletes every real track from its service and from Tracks, then clears the selection and
        /// the copy/paste state.
        /// </summary>
        private void DoCleanStoryTimeline()
        {
            foreach (var track in this.GetTracksExcludePlaceholderTrack())
            {
                switch (track.TrackType)
                {
                    // Audio tracks go back to the audio service and video tracks to the material
                    // service. TrackType.None tracks are only removed from the collection.
                    case TrackType.Auidio:
                        ServiceFactory.Instance.AudioTrackService.DeleteTrackById(track.Id);
                        break;
                    case TrackType.Video:
                        ServiceFactory.Instance.MaterialTrackService.DeleteTrackById(track.Id);
                        break;
                    case TrackType.None:
                        break;
                    default:
                        // Any other track type throws and stops the loop, leaving the remaining
                        // tracks in place.
                        throw new ArgumentOutOfRangeException();
                }

                Tracks.Remove(track);
            }

            // Runs after the tracks are gone, so no selection or copied item points at a removed
            // item.
            ServiceFactory.Instance.SelectionService.ClearSelectedAndNotify();
            ServiceFactory.Instance.CopyPasteService.ClearCopyPaste();
        }

        /// <summary> 控制速度菜单的显隐 </summary>
        private Visibility _speedMenuVisibility = Visibility.Collapsed;

        /// <summary>
        /// Each string property below carries its text key in a Translation attribute. The setters
        /// are private, so only TimeLineVm itself can assign them.
        /// </summary>
        [Translation("TimeLineView_Undo_ToolTip")]
        public string Undo_ToolTip { get; private set; }

        [Translation("TimeLineView_Redo_ToolTip")]
        public string Redo_ToolTip { get; private set; }

        [Translation("TimeLineView_Delete_ToolTip")]
        public string Delete_ToolTip { get; private set; }

        [Translation("TimeLineView_Split_ToolTip")]
        public string Split_ToolTip { get; private set; }

        [Translation("TimeLineView_Crop_ToolTip")]
        public string Crop_ToolTip { get; private set; }

        [Translation("TimeLineView_Slow")]
        public string Slow_Name { get; private set; }

        [Translation("TimeLineView_Fast")]
        public string Fast_Name { get; private set; }

        [Translation("TimeLineView_Normal")]
        public string Normal_Name { get; private set; }

        [Translation("TimeLineView_Reverse")]
        public string Reverse_Name { get; private set; }

        [Translation("TimeLineView_Zoom_To_Fit_ToolTip")]
        public string Zoom_To_Fit_ToolTip { get; private set; }

        [Translation("TimeLineView_Zoom_Out_ToolTip")]
        public string Zoom_Out_ToolTip { get; private set; }

        [Translation("TimeLineView_Zoom_In_ToolTip")]
        public string Zoom_In_ToolTip { get; private set; }

        [Translation("TimeLineView_Add_Tracks_ToolTip")]
        public string Add_Tracks_ToolTip { get; private set; }

        [Translation("TimeLineView_Add_Video_Track")]
        public string Add_Video_Track_Name { get; private set; }

        [Translation("TimeLineView_Add_Audio_Track")]
        public string Add_Audio_Track_Name { get; private set; }

        [Translation("TimeLineView_Delete_Tracks_ToolTip")]
        public string Delete_Tracks_ToolTip { get; private set; }

        [Translation("TimeLineView_Delete_Empty_Track")]
        public string Delete_Empty_Track_Name { get; private set; }

        [Translation("TimeLineView_Delete_Selected_Track")]
        public string Delete_Selected_Track_Name { get; private set; }

        [Translation("TimeLineView_Drag_Drop_Guidance")]
        public string Drag_Drop_Guidance_Text { get; private set; }

        [Translation("TimeLineView_Ungroup_Clips_ToolTip")]
        public string Ungroup_Clips_ToolTip { get; private set; }

        [Translation("TimeLineView_Group_Clips_ToolTip")]
        public string Group_Clips_ToolTip { get; private set; }

        [Translation("TimeLineView_Disable_Snap_ToolTip")]
        public string Disable_Snap_ToolTip { get; private set; }

        [Translation("TimeLineView_Enable_Snap_ToolTip")]
        public string Enable_Snap_ToolTip { get; private set; }


        [Translation("TrackItem_Edit")]
        public string Edit_Name { get; private set; }

        [Translation("Common_Delete")]
        public string Delete_Name { get; private set; }

        [Translation("TrackItem_Copy")]
        public string Copy_Name { get; private set; }

        [Translation("TrackItem_Paste")]
        public string Paste_Name { get; private set; }

        [Translation("Common_Mute")]
        public string Mute_ToolTip { get; private set; }

        [Translation("Common_Unmute")]
        public string Unmute_ToolTip { get; private set; }

        [Translation("TrackItem_Split_ToolTip")]
        public string TrackItem_Split_ToolTip { get; private set; }

        /// <summary>
        /// 预测吸附功能
        /// </summary>
        private bool _autoAdsorption = true;
        /// <summary>
        /// 对齐移动/删除(分割后的素材移动/删除是否要同步移动到与分割前的素材的对齐状态)
        /// </summary>
        private bool _sliceRelational = true;


        /// <summary>
        /// The order matters: the tick model and the Tracks collection are created before
        /// MessengerRegister, so handlers that fire afterwards find them in place.
        /// </summary>
        public TimeLineVm(ILog logger, IGuideService guideService, IGAService gAService)
        {
            CurrentPlayStatus = PlayStatus.Pause;
            _logger = logger;
            _guideService = guideService;

            // Assigning through the property also sets the default model's TimeLineVm
            // back-reference to this instance.
            TrackTimeTickModel = TrackTimeTickModel.Default;
            Tracks = new ObservableCollection<TrackBaseModel>();

            MessengerRegister();
            ApiCallRegister();

            //处理Track选中状态改变事件
            AddSelectionSelectedEvent();
            _gAService = gAService;
            InitTrackTimeTickMarker();
        }

        /// <summary>
        /// 当前时间轴的播放状态
        /// </summary>
        public PlayStatus CurrentPlayStatus { get; set; }

        /// <summary>
        /// The value must not be null, because the setter writes the back-reference on the stored
        /// field right after SetProperty.
        /// </summary>
        public TrackTimeTickModel TrackTimeTickModel
        {
            get => _trackTimeTickModel;
            set
            {
                this.SetProperty(ref _trackTimeTickModel, value);
                _trackTimeTickModel.TimeLineVm = this;
            }
        }

        public Action<int, string> PlayProgressChangedAction { get; set; }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IDisposable reference. Unlike
        /// DoCleanStoryTimeline, it walks every track, placeholders included, leaves Tracks
        /// unchanged, and skips other track types instead of throwing.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach (var track in Tracks)
            {
                switch (track.TrackType)
                {
                    case TrackType.Video:
                        ServiceFactory.Instance.MaterialTrackService.DeleteTrackById(track.Id);
                        break;
                    case TrackType.Auidio:
                        ServiceFactory.Instance.AudioTrackService.DeleteTrackById(track.Id);
                        break;
                }
            }

            //移除时间线Messenger监听
            MessengerUnRegister();
        }

        /// <summary>
        /// Each registration uses this instance as the recipient, and tokens separate messages of
        /// the same payload type. For example, several List&lt;MaterialModel&gt; messages route to
        /// different handlers by token.
        /// </summary>
        private void MessengerRegister()
        {
            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareMediaAdd,
                OnPrepareMediaAddAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareTextAdd,
                OnPrepareTextAddAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareElementAdd,
                OnPrepareElementAddAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareFilterAdd,
                OnPrepareFilterAddAction);
            
            // Filters arrive under three tokens: add, apply to the selection, and apply to all
            // items.
            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.FilterApplySelected,
                OnFilterApplySelectedAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.FilterApplyToAll,
                OnPrepareFilterApplyAllAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareEffectAdd,
                OnPrepareEffectAddAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareMotionAdd,
                OnPrepareMotionAddAction);
            
            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.PrepareTransitionAdd,
                OnPrepareTransitionAddAction);

            // Transitions, like filters, have separate tokens for adding, applying to the
            // selection, and applying to all items.
            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.TransitionApplySelected,
                OnTransitionApplySelectedAction);

            Messenger.Default.Register<List<MaterialModel>>(this,
                MessageTokenType.TransitionApplyToAll,
                OnTransitionApplyToAllAction);

            // The selection message carries its own payload type and a professional-track token
            // rather than a MessageTokenType.
            Messenger.Default.Register<List<TimelineSelectedItemModel>>(this,
                ProfessionalTrackMessageTokenType.SetTimelineSelectedItem,
                OnSetTimelineSelectedItemAction);
            
            // Double-clicks arrive as the single TrackItemBaseModel that was clicked.
            Messenger.Default.Register<TrackItemBaseModel>(this,
                TimeLineTokenType.TrackItemDoubleClick,
                OnTrackItemDoubleClick);
        }

    }
}
