/*
 * Part of the timeline view model that applies replayed operation-flow events (clip-effect
 * deletion, track-effect deletion, track locking) to the in-memory tracks, and adds or removes
 * filter effects on video and image items. It also exposes the snapping ("adsorption") and
 * linked-cut ("slice relational") toggles. Trim and drag-move calls look for the nearest start or
 * end edge among the other track items, snap to it when it lies within MinAdsorbFrames, and move
 * the left time-tick marker to the snap point. InitTrackTimeTickMarker must run before any snap
 * calculation, because the marker updates dereference LeftTrackTimeTickMarkerModel.
 */
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Project;
using SelneTro.GAService.Models.Track;
using SelneTro.Models.MessengerModel;
using SelneTro.Models.MessengerModel.Timeline;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Track;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SelneTro.StoryTimelinePT.ViewModels
{
    public partial class TimeLineVm : TranslationViewModel, IDisposable
    {
        /// <summary>
        /// Both limits are read once, when the type is initialized, so ServiceFactory and its track
        /// services must be usable by the time TimeLineVm is first touched; later changes to the
        /// service limits are not seen here.
        /// </summary>
        private static readonly int MaxMaterialTrackCount = ServiceFactory.Instance.MaterialTrackService.GetMaxCount();
        private static readonly int MaxAudioTrackCount = ServiceFactory.Instance.AudioTrackService.GetMaxCount();

        #region 删除操作流实体辅助方法
        /// <summary>
        /// Removes one filter from a clip: the clip is looked up by ClipID on the track TrackID,
        /// and the filter by the content's ID. Any other event payload, or a missing track or clip,
        /// is a silent no-op.
        /// </summary>
        private void DoDeleteClipEffect(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID);
            var currentTrackItem = currentTrack?.TrackItems.FirstOrDefault(s =>
                s.Id == filterContent.ClipID);

            if (currentTrackItem == null)
            {
                return;
            }

            DeleteTrackItemEffects(currentTrackItem, filterContent);
        }

        /// <summary>
        /// A track-level effect is itself a track item, so it is found by the content's ID (not
        /// ClipID) and removed from the track's item list.
        /// </summary>
        private void DoDeleteTrackEffect(ProfessionalTrackEventEntity entity)
        {
            if (!(entity.EventData is AddFilterContent filterContent))
            {
                return;
            }

            var currentTrack = GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == filterContent.TrackID);
            var currentTrackItem =
                currentTrack?.TrackItems.FirstOrDefault(s => s.Id == filterContent.ID);
            if (currentTrackItem == null)
            {
                return;
            }

            currentTrack.TrackItems.Remove(currentTrackItem);

            // Notifies bindings on CanDisplayTick, whose value may depend on the track contents
            // that just changed.
            OnPropertyChanged("CanDisplayTick");
        }

        /// <summary>
        /// Copies the lock flag from the event onto the matching track; unknown track ids are
        /// ignored.
        /// </summary>
        private void DoLockTrackEffect(ProfessionalTrackEventEntity trackEventEntity)
        {
            if (!(trackEventEntity.EventData is LockTrackEntity lockTrackEntity))
            {
                return;
            }

            var currentTrack =
                GetTracksExcludePlaceholderTrack().FirstOrDefault(s => s.Id == lockTrackEntity.TrackId);
            if (currentTrack == null)
            {
                return;
            }

            currentTrack.IsLocked = lockTrackEntity.IsLocked;
        }
        #endregion

        #region 特效命令（删除和新增）辅助方法
        /// <summary>
        /// Only video and image items carry an Effects list; every other item type, or a model
        /// whose class does not match its declared type, leaves the item unchanged.
        /// </summary>
        private void AddTrackItemEffects(TrackItemBaseModel currentTrackItem, AddFilterContent filterContent)
        {
            var type = currentTrackItem.TrackItemType;
            switch (type)
            {
                case TrackItemType.VideoTrackItem:
                    if (!(currentTrackItem is VideoTrackItemModel videoTrackItem))
                    {
                        return;
                    }

                    // The event content is converted into a FilterModel and appended, so adding
                    // the same content twice gives two entries.
                    var videoFilterContent = FilterModel.ConvertToFilterModel(filterContent);
                    videoTrackItem.Effects.Add(videoFilterContent);
                    break;
                case TrackItemType.ImageTrackItem:
                    if (!(currentTrackItem is ImageTrackItemModel imgTrackItem))
                    {
                        return;
                    }

                    var imgFilterContent = FilterModel.ConvertToFilterModel(filterContent);
                    imgTrackItem.Effects.Add(imgFilterContent);
                    break;
            }
        }

        /// <summary>
        /// Mirror of AddTrackItemEffects: removes the first effect whose Id equals the content's
        /// ID, and does nothing if none matches or the item is not a video or image item.
        /// </summary>
        private void DeleteTrackItemEffects(TrackItemBaseModel currentTrackItem, AddFilterContent filterContent)
        {
            var type = currentTrackItem.TrackItemType;
            switch (type)
            {
                case TrackItemType.VideoTrackItem:
                    if (!(currentTrackItem is VideoTrackItemModel videoTrackItem))
                    {
                        return;
                    }
                    var videofilterContent =
                        videoTrackItem.Effects.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (videofilterContent == null)
                    {
                        return;
                    }

                    videoTrackItem.Effects.Remove(videofilterContent);

                    break;
                case TrackItemType.ImageTrackItem:

                    if (!(currentTrackItem is ImageTrackItemModel imgTrackItem))
                    {
                        return;
                    }

                    var imgFilterContent =
                        imgTrackItem.Effects.FirstOrDefault(s => s.Id == filterContent.ID);
                    if (imgFilterContent == null)
                    {
                        return;
                    }

                    imgTrackItem.Effects.Remove(imgFilterContent);
                    break;

                default:
                    break;
            }
        }
        #endregion

        public TrackTimeTickMarkerModel LeftTrackTimeTickMarkerModel
        {
            get { return _leftTrackTimeTickMarkerModel; }
            set { SetProperty(ref _leftTrackTimeTickMarkerModel, value); }
        }

        public TrackTimeTickMarkerModel RightTrackTimeTickMarkerModel
        {
            get { return _rightTrackTimeTickMarkerModel; }
            set { SetProperty(ref _rightTrackTimeTickMarkerModel, value); }
        }

        /// <summary>
        /// When true, trim and drag operations are expected to use the CalcTrimAutoAdsorption and
        /// CalcDragMoveAutoAdsorption results to snap to nearby clip edges.
        /// </summary>
        public bool AutoAdsorption
        {
            get { return _autoAdsorption; }
            set { SetProperty(ref _autoAdsorption, value); }
        }

        /// <summary>
        /// Mirrors the linked-cut setting held by TrackCommandService; it is loaded from there in
        /// InitTrackTimeTickMarker and written back on each toggle.
        /// </summary>
        public bool SliceRelational
        {
            get { return _sliceRelational; }
            set { SetProperty(ref _sliceRelational, value); }
        }

        /// <summary>
        /// The snap threshold is the width of one time tick converted to frames and scaled by
        /// AdsorptionPercent, but never less than 1 frame, so snapping still works at extreme zoom
        /// levels.
        /// </summary>
        public double MinAdsorbFrames =>
            Math.Max(TrackTimeTickModel.ParseCanvasLeftToFrameIndex(TrackTimeTickModel.WidthPerTimeTick) * AdsorptionPercent,
                1.0d);

        public ICommand ChangeAdsorptionCmd => new RelayCommand<double>(ChangeAdsorptionCmdHandler, CanChangeAdsorptionCmdHandler);

        private bool CanChangeAdsorptionCmdHandler(double width) => true;

        /// <summary>
        /// Flips snapping and records the new state with the analytics service, if one is
        /// registered.
        /// </summary>
        private void ChangeAdsorptionCmdHandler(double width)
        {
            AutoAdsorption = !AutoAdsorption;
            var gaService = Application.Current.GetService<IGAService>();
            gaService?.RecordBehavior(new TimelinesnapGaModel(AutoAdsorption));
        }

        /// <summary>
        /// 关联切割命令
        /// </summary>
        public ICommand ChangeAttachRelationalCmd => new RelayCommand<double>(ChangeAttachRelationalCmdHandler, CanChangeAttachRelationalCmdHandler);

        private bool CanChangeAttachRelationalCmdHandler(double width) => true;

        private void ChangeAttachRelationalCmdHandler(double width)
        {
            // The analytics event is chosen from the state before the toggle: turning linking off
            // records UngroupClips and turning it on records GroupClips.
            var gaService = Application.Current.GetService<IGAService>();
            if (SliceRelational)
            {
                gaService?.RecordBehavior(new UngroupClips());
            }
            else
            {
                gaService?.RecordBehavior(new GroupClips());
            }
            SliceRelational = !SliceRelational;
            // The new value is pushed to TrackCommandService before listeners are notified, so
            // handlers of OnSliceRelationalChange see the service already updated.
            SingletonBase<ServiceFactory>.Instance.TrackCommandService.SetSliceRelational(SliceRelational);
            OnSliceRelationalChange?.Invoke(_sliceRelational);
        }

        /// <summary>
        /// Must run before any snap or marker call, since those set properties on
        /// LeftTrackTimeTickMarkerModel without a null check.
        /// </summary>
        private void InitTrackTimeTickMarker()
        {
            LeftTrackTimeTickMarkerModel = new TrackTimeTickMarkerModel();
            RightTrackTimeTickMarkerModel = new TrackTimeTickMarkerModel();
            SliceRelational = SingletonBase<ServiceFactory>.Instance.TrackCommandService.GetSliceRelational();
        }

        private void UpdateTrackTimeTickMarker(TrackTimeTickMarkerUpdateModel model)
        {
            // A null frame index leaves the marker's last position untouched; only visibility is
            // always updated.
            if (model.CurrentFrameIndex.HasValue)
            {
                LeftTrackTimeTickMarkerModel.CurrentFrameIndex = model.CurrentFrameIndex.Value;
            }

            LeftTrackTimeTickMarkerModel.CanShow = model.CanShow;
        }

        /// <summary>
        /// Changes visibility only; the marker keeps its current frame index.
        /// </summary>
        internal void SetTrackTimeTickMarkerVisable(bool visable)
        {
            LeftTrackTimeTickMarkerModel.CanShow = visable;
        }

        /// <summary>
        /// 计算修剪自动吸附的距离
        /// </summary>
        internal TrackAutoAdsorptionModel CalcTrimAutoAdsorption(int startFrameIndex, ResizeDirection resizeDirection, string id = null)
        {
            // Takes the single nearest edge of another item (excluding id and subtitle items) and
            // snaps only if it lies within MinAdsorbFrames; otherwise it returns null and hides
            // the marker.
            TrackAutoAdsorptionModel model = null;
            var distance = MinAdsorbFrames;
            int? newFrameIndex = null;
            var currentModel = CalcTimeTickAutoAdsorptionModel(startFrameIndex, id, distance);
            if (currentModel != null)
            {
                var trackStartFrameIndex = currentModel.TrackStartFrameIndex;
                var trackEndFrameIndex = currentModel.TrackEndFrameIndex;

                var isLeft = currentModel.IsLeft;

                if (currentModel.Distance <= distance)
                {
                    var trackTimeTickMarkerFrameIndex = currentModel.TrackTimeTickMarkerFrameIndex;
                    // The displayed marker frame (newFrameIndex) is the target's start, or end +
                    // 1, in both directions; only the index stored in the returned model differs.
                    // For example, with a target spanning frames 100–199 and its end nearest: a
                    // Right resize stores 200 and shows 200, while a Left resize stores 199 and
                    // shows 199 + 1 = 200.
                    if (resizeDirection == ResizeDirection.Right)
                    {
                        if (isLeft)
                        {
                            trackTimeTickMarkerFrameIndex = trackStartFrameIndex;
                        }
                        else
                        {
                            trackTimeTickMarkerFrameIndex = trackEndFrameIndex + 1;
                        }
                        newFrameIndex = trackTimeTickMarkerFrameIndex + 0;
                    }
                    else
                    {
                        if (isLeft)
                        {
                            trackTimeTickMarkerFrameIndex = trackStartFrameIndex - 1;
                        }
                        else
                        {
                            trackTimeTickMarkerFrameIndex = trackEndFrameIndex;
                        }
                        newFrameIndex = trackTimeTickMarkerFrameIndex + 1;
                    }
                    currentModel.TrackTimeTickMarkerFrameIndex = trackTimeTickMarkerFrameIndex;
                    model = currentModel;
                }
            }

            // When nothing snapped, newFrameIndex is null, so the marker is hidden and keeps its
            // old frame.
            UpdateTrackTimeTickMarker(new TrackTimeTickMarkerUpdateModel()
            {
                CanShow = newFrameIndex.HasValue,
                CurrentFrameIndex = newFrameIndex
            });

            return model;
        }

        /// <summary>
        /// 拖动移动计算自动吸附的距离
        /// </summary>
        internal TrackAutoAdsorptionModel CalcDragMoveAutoAdsorption(int startFrameIndex, int duration,
            ResizeDirection resizeDirection, string id = null)
        {
            // Tests both the moving item's start frame and its end frame (start + duration)
            // against the other items' edges, and keeps whichever snaps closer.
            TrackAutoAdsorptionModel model = null;
            int? newFrameIndex = null;
            var distance = MinAdsorbFrames;
            var leftModel = CheckLeftAttachEndPoint(startFrameIndex, id, distance);
            var rightModel = CheckRightAttachEndPoint(startFrameIndex, duration, id, distance);
            if (leftModel != null && rightModel != null)
            {
                // On equal distances, a Right direction prefers the start-edge match and any other
                // direction prefers the end-edge match.
                if (leftModel.Distance == rightModel.Distance)
                {
                    model = resizeDirection == ResizeDirection.Right ? leftModel : rightModel;
                }
                else if (leftModel.Distance < rightModel.Distance)
                {
                    model = leftModel;
                }
                else
                {
                    model = rightModel;
                }

                newFrameIndex = model.TrackTimeTickMarkerFrameIndex;
            }
            else if (leftModel != null)
            {
                model = leftModel;
                newFrameIndex = model.TrackTimeTickMarkerFrameIndex;
            }
            else if (rightModel != null)
            {
                model = rightModel;
                newFrameIndex = model.TrackTimeTickMarkerFrameIndex;
            }

            // An end-edge match against a target's end stores trackEnd, so the shown marker is
            // moved one frame on. Example: start 50, duration 40, target 0–88, threshold 5: start
            // is 38 frames from 88 (too far), end 90 is 2 from 88, so the model holds 88 and the
            // marker shows 89.
            if ((model != null) && (model == rightModel) && (!model.IsLeft))
            {
                newFrameIndex = newFrameIndex + 1;
            }

            UpdateTrackTimeTickMarker(new TrackTimeTickMarkerUpdateModel()
            {
                CanShow = newFrameIndex.HasValue,
                CurrentFrameIndex = newFrameIndex
            });

            return model;
        }

        /// <summary>
        /// Snaps the moving item's start frame. The canvas offset of the gap goes into
        /// HorizontalChanged, and the marker goes to the target's start, or to end + 1 when the
        /// target's end is nearer.
        /// </summary>
        private TrackAutoAdsorptionModel CheckLeftAttachEndPoint(
            int startFrameIndex,
            string targetTrackItemId,
            double minAdsorbFrames)
        {
            TrackAutoAdsorptionModel model = null;
            var result = CalcTimeTickAutoAdsorptionModel(startFrameIndex, targetTrackItemId, minAdsorbFrames);
            if (result != null)
            {
                var trackStartFrameIndex = result.TrackStartFrameIndex;
                var trackEndFrameIndex = result.TrackEndFrameIndex;

                var isLeft = result.IsLeft;

                var distance = result.Distance;
                // Distance is already the absolute gap to the nearer edge, so this filters by the
                // threshold; CalcTimeTickAutoAdsorptionModel itself returns the nearest item at
                // any distance.
                if (distance <= minAdsorbFrames && distance >= 0)
                {
                    result.IsBeginTimeMatch = true;
                    result.HorizontalChanged = TrackTimeTickModel.ParseFrameIndexToCanvasLeft(distance);
                    result.TrackTimeTickMarkerFrameIndex = isLeft ? trackStartFrameIndex : trackEndFrameIndex + 1;
                    model = result;
                }
            }

            return model;
        }

        /// <summary>
        /// Snaps the moving item's end frame, computed as start + duration; unlike the start check,
        /// a target end match stores trackEnd without the + 1.
        /// </summary>
        private TrackAutoAdsorptionModel CheckRightAttachEndPoint(int startFrameIndex, int duration,
            string targetTrackItemId, double minAdsorbFrames)
        {
            TrackAutoAdsorptionModel model = null;
            var endFrameIndex = startFrameIndex + duration;
            var result = CalcTimeTickAutoAdsorptionModel(endFrameIndex, targetTrackItemId, minAdsorbFrames);
            if (result != null)
            {
                var trackStartFrameIndex = result.TrackStartFrameIndex;
                var trackEndFrameIndex = result.TrackEndFrameIndex;

                var isLeft = result.IsLeft;

                var distance = result.Distance;
                if (distance <= minAdsorbFrames && distance >= 0)
                {
                    result.IsBeginTimeMatch = false;
                    result.HorizontalChanged = TrackTimeTickModel.ParseFrameIndexToCanvasLeft(distance);
                    result.TrackTimeTickMarkerFrameIndex = isLeft ? trackStartFrameIndex : trackEndFrameIndex;
                    model = result;
                }
            }

            return model;
        }


        /// <summary>
        /// Scans every item on all non-placeholder tracks except the one being edited and subtitle
        /// items, scores each by the gap from startFrameIndex to its nearer edge, and returns the
        /// closest, or null when there are no candidates.
        /// </summary>
        private TrackAutoAdsorptionModel CalcTimeTickAutoAdsorptionModel(int startFrameIndex, string targetTrackItemId, double minAdsorbFrames)
        {
            TrackAutoAdsorptionModel min = null;
            var models = GetTracksExcludePlaceholderTrack()
                .SelectMany(t => t.TrackItems)
                .Where(s => s.Id != targetTrackItemId && s.TrackItemType != TrackItemType.SubtitleItem)
                .Select(t => new
                { t.Id, t.TrackStartFrameIndex, t.TrackEndFrameIndex });
            if (models.Count() > 0)
            {
                // IsLeft is true only when the start edge is strictly nearer, so an exact tie
                // between start and end counts as an end match.
                min = models
                    .Select(t => new TrackAutoAdsorptionModel()
                    {
                        Id = t.Id,
                        TrackStartFrameIndex = t.TrackStartFrameIndex,
                        TrackEndFrameIndex = t.TrackEndFrameIndex,
                        IsLeft = Math.Abs(startFrameIndex - t.TrackStartFrameIndex) < Math.Abs(startFrameIndex - t.TrackEndFrameIndex),
                        Distance = Math.Min(Math.Abs(startFrameIndex - t.TrackStartFrameIndex), Math.Abs(startFrameIndex - t.TrackEndFrameIndex))
                    })
                    .Aggregate((a, b) =>
                    {
                        // On equal distances the later item wins, except when the earlier item
                        // ends exactly where the later one starts; then the earlier one is kept.
                        // For example, with items 0–99 and 99–150 both at distance 1, the 0–99
                        // item is returned.
                        var result = a.Distance < b.Distance ? a : b;
                        if (a.TrackEndFrameIndex == b.TrackStartFrameIndex && a.Distance == b.Distance)
                        {
                            result = a;
                        }
                        return result;
                    });
            }

            return min;
        }
    }
}
