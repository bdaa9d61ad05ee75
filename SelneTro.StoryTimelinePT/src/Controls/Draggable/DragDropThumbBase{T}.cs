/*
 * Turns a thumb drag on a timeline item into a move gesture and turns clicks into selection
 * changes. On drag start it places an adorner that follows the pointer. On each delta the
 * adorner's end point is snapped to nearby frames when auto adsorption is on, and the timeline
 * auto-scrolls. On completion the adorner is removed, short or locked drops are filtered out, and
 * the rest goes to the subclass's OnDragCompletedHandler. The adorner is created in OnDragStarted
 * and read by every later step, so a start that returns early leaves it null and the delta and
 * completion steps do nothing.
 */
using SelneTro.Common.Base;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Controls.TrackItem;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.StoryTimelinePT.Views;
using SelneTro.UICommon.EnumType;
using MVVMLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.Draggable
{
    public abstract class DragDropThumbBase<T> : DragDropThumbBase
        where T : TrackItemBase
    {
        /// <summary>
        /// The item being dragged, typed to the subclass's item control; the adorner, hit tests and
        /// frame maths are all measured against it.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register("TargetElement", typeof(T), typeof(DragDropThumbBase<T>), new PropertyMetadata(null));

        public T TargetElement
        {
            get { return (T)GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        /// <summary>
        /// Null when no view model has been found yet; GetEndPoint only skips snapping on an
        /// explicit false and relies on its separate TimeLineVm null check otherwise.
        /// </summary>
        private bool? CanAdsorb => TimeLineVm?.AutoAdsorption;

        private DateTime _dragStartTime;

        private DragDropThumbAdorner _dragDropThumbAdorner;

        private TimeLineVm _timeLineVm;

        /// <summary>
        /// Resolved lazily from the track under the pointer and cached once found; it stays null
        /// until a GetDestTrack call actually hits a track control.
        /// </summary>
        public TimeLineVm TimeLineVm
        {
            get
            {
                if (_timeLineVm == null)
                    GetDestTrack(out _timeLineVm);

                return _timeLineVm;
            }
        }

        private TimeLineView _timeLineView;

        public TimeLineView TimeLineView
        {
            get
            {
                if (_timeLineView == null)
                    _timeLineView = VisualHelper.FindVisualParent<TimeLineView>(TargetElement);

                return _timeLineView;
            }
        }

        public abstract void OnDragCompletedHandler(DragCompletedEventArgs e);

        /// <summary>
        /// Frame offset of the grab point inside the item, so start frame plus this value is the
        /// frame under the pointer.
        /// </summary>
        private int _mouseFrameIndex;

        protected DragDropThumbBase()
        {
            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;
        }

        /// <summary>
        /// Runs for every drag end, including ones whose start was rejected; the adorner null check
        /// is what makes those a no-op.
        /// </summary>
        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                TimeSpan moveTime = DateTime.Now - _dragStartTime;
                var adornerLayer = AdornerLayer.GetAdornerLayer(TargetElement);
                if (adornerLayer == null || _dragDropThumbAdorner == null)
                    return;

                adornerLayer.Remove(_dragDropThumbAdorner);
                var targetItemModel = TargetElement.DataContext as TrackItemBaseModel;
                var destTrack = GetDestMaterialTrack(e, out string trackId);

                // Dropping onto a locked track ends the gesture without calling the handler.
                if (destTrack != null && targetItemModel != null && destTrack.IsLocked)
                    return;

                // On the item's own main track, a tiny or very fast drag counts as a click, not a
                // move: for example 3 px over 300 ms, or 40 px in 80 ms, is ignored.
                if (destTrack != null && destTrack.IsMain && targetItemModel.TrackId == destTrack.Id)
                {
                    if (Math.Abs(e.HorizontalChange) <= 5d || moveTime.TotalMilliseconds <= 100d)
                        return;
                }
                OnDragCompletedHandler(e);
            }
            finally
            {
                // The finally block clears the snapped frame and hides the tick marker even when
                // an early return skipped the handler.
                if (_dragDropThumbAdorner != null)
                    _dragDropThumbAdorner.CurrentFrameIndex = null;
                if (TimeLineVm != null)
                    TimeLineVm.SetTrackTimeTickMarkerVisable(false);
            }
        }

        /// <summary>
        /// Only the horizontal position matters for auto-scroll: an item starting at frame 200,
        /// grabbed 15 frames in and dragged 10 frames right, scrolls towards frame 225.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_dragDropThumbAdorner == null)
                return;

            _dragDropThumbAdorner.EndPoint = GetEndPoint(e);
            _dragDropThumbAdorner.InvalidateVisual();

            var startFrame = GetStartFrameIndex(e);
            TimeLineView?.DragTrackItemAutoScroll(startFrame + _mouseFrameIndex);
        }

        /// <summary>
        /// Returns the pointer position, shifted onto a snap frame when adsorption finds one;
        /// CurrentFrameIndex is reset first so an unsnapped move never keeps an older snap.
        /// </summary>
        protected virtual Point GetEndPoint(DragDeltaEventArgs e)
        {
            _dragDropThumbAdorner.CurrentFrameIndex = null;
            Point endPoint = Mouse.GetPosition(TargetElement);
            if (CanAdsorb == false || TimeLineVm == null)
                return endPoint;

            var startFrame = GetStartFrameIndex(e);
            if (startFrame == -1)
                return endPoint;

            var targetItem = (TrackItemBase)TargetElement;
            if (targetItem == null)
                return endPoint;

            var trackItemModel = targetItem.DataContext as TrackItemBaseModel;
            // Project clips are never snapped.
            if (trackItemModel == null || trackItemModel.TrackItemType == TrackItemType.ProjectClip)
                return endPoint;

            // The snap direction comes from which side of the drag start the pointer is on.
            var adsorption = TimeLineVm.CalcDragMoveAutoAdsorption(startFrame, trackItemModel.Duration,
                endPoint.X < _dragDropThumbAdorner.StartPoint.Value.X ? ResizeDirection.Left : ResizeDirection.Right,
                trackItemModel.Id);

            _dragDropThumbAdorner.CurrentFrameIndex = null;
            if (adsorption != null)
            {
                _dragDropThumbAdorner.CurrentFrameIndex = adsorption.TrackTimeTickMarkerFrameIndex;

                // A match on the item's end rather than its start moves the snap back by the
                // item's length: marker 150 and duration 30 give start frame 120, floored at 0.
                if (!adsorption.IsBeginTimeMatch)
                {
                    _dragDropThumbAdorner.CurrentFrameIndex = Math.Max(0, _dragDropThumbAdorner.CurrentFrameIndex.Value - trackItemModel.Duration);
                    if (!adsorption.IsLeft)
                    {
                        if (_dragDropThumbAdorner.CurrentFrameIndex != 0)
                            _dragDropThumbAdorner.CurrentFrameIndex = Infrastructure.Helpers.TimeConverter.GetFPSLength(_dragDropThumbAdorner.CurrentFrameIndex.Value);
                    }
                }
                // The pixel shift is the frame distance between the snap and the raw start: raw
                // 100, snapped 120 adds the canvas width of 20 frames to X; snapped 90 subtracts
                // 10 frames.
                var currentFrameLeftValue = TimeLineVm.TrackTimeTickModel.ParseFrameIndexToCanvasLeft(Math.Abs(_dragDropThumbAdorner.CurrentFrameIndex.Value - startFrame));
                if (_dragDropThumbAdorner.CurrentFrameIndex > startFrame)
                    endPoint.X += currentFrameLeftValue;
                else
                    endPoint.X -= currentFrameLeftValue;
            }

            return endPoint;
        }

        /// <summary>
        /// Resetting the adorner before any early return keeps later delta and completion events
        /// from acting on a stale adorner.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            _mouseFrameIndex = 0;
            _dragDropThumbAdorner = null;
            var track = GetDestTrack(out TimeLineVm timeLinVm);
            if (track != null && track.IsLocked)
                return;

            _dragStartTime = DateTime.Now;
            var thumb = sender as Thumb;
            if (thumb != null && thumb.Visibility != Visibility.Visible)
                return;

            var adornerLayer = AdornerLayer.GetAdornerLayer(TargetElement);
            if (adornerLayer == null)
                return;

            var currentDragPoint = Mouse.GetPosition(TargetElement);
          
            _dragDropThumbAdorner = new DragDropThumbAdorner(TargetElement)
            {
                StartPoint = currentDragPoint
            };
            // Converts the grab point's X inside the item into frames, or 0 when no time tick is
            // attached.
            var timeTick = TrackItemBase.GetTrackTimeTick(TargetElement);
            if (timeTick != null)
                _mouseFrameIndex = timeTick.ParseWidthToFrames(currentDragPoint.X);
            else
                _mouseFrameIndex = 0;

            adornerLayer.Add(_dragDropThumbAdorner);
        }

        /// <summary>
        /// Gives the drop frame, or -1 without a time tick or a complete start/end pair. A snapped
        /// frame wins; otherwise the pixel offset end minus start is turned into frames and added
        /// to the item's start, floored at 0.
        /// </summary>
        protected int GetStartFrameIndex(DragCompletedEventArgs e)
        {
            var timeTick = TrackItemBase.GetTrackTimeTick(TargetElement);
            if (timeTick == null)
                return -1;

            if (!_dragDropThumbAdorner.StartPoint.HasValue || !_dragDropThumbAdorner.EndPoint.HasValue)
                return -1;

            if (_dragDropThumbAdorner.CurrentFrameIndex.HasValue)
                return _dragDropThumbAdorner.CurrentFrameIndex.Value;

            var endDragMoveWidthLength = _dragDropThumbAdorner.EndPoint.Value.X - _dragDropThumbAdorner.StartPoint.Value.X;
            var frameIndex = TargetElement.StartFrameIndex + timeTick.ParseWidthToFrames(endDragMoveWidthLength);
            if (frameIndex < 0)
                frameIndex = 0;

            return frameIndex;
        }

        /// <summary>
        /// Delta variant: item start plus the frames for the thumb's total horizontal change, with
        /// no floor at 0, so it can be negative.
        /// </summary>
        protected int GetStartFrameIndex(DragDeltaEventArgs e)
        {
            var timeTick = TrackItemBase.GetTrackTimeTick(TargetElement);
            if (timeTick == null)
                return -1;

            var dragChange = e.HorizontalChange;
            var index = timeTick.ParseWidthToFrames(dragChange);

            return TargetElement.StartFrameIndex + index;
        }

        /// <summary>
        /// Finds the track under the mouse, not the item's own track, by hit testing the enclosing
        /// TrackPanel and walking up to a TrackItemControl. Returns null with a null view model if
        /// any step finds nothing.
        /// </summary>
        protected TrackBaseModel GetDestTrack(out TimeLineVm timeLineVm)
        {
            timeLineVm = null;
            var scrollCanvas = VisualHelper.FindVisualParent<TrackPanel>(TargetElement);
            if (scrollCanvas == null)
                return null;

            var location = Mouse.GetPosition(scrollCanvas);
            var mouseHitResult = VisualTreeHelper.HitTest(scrollCanvas, location);
            if (mouseHitResult == null)
                return null;

            var trackControl = VisualHelper.FindVisualParent<TrackItemControl>(mouseHitResult.VisualHit);
            var destTrackInfo = trackControl?.DataContext as TrackBaseModel;
            if (destTrackInfo == null)
                return null;

            timeLineVm = trackControl.TimeLineVm;
            return destTrackInfo;
        }

        /// <summary>
        /// trackId is the hit track's Id; when nothing is hit and the drag went upward, a new track
        /// id is proposed instead.
        /// </summary>
        protected TrackBaseModel GetDestMaterialTrack(DragCompletedEventArgs e, out string trackId)
        {
            trackId = string.Empty;
            var destTrackInfo = GetDestTrack(out TimeLineVm timeVm);

            if (destTrackInfo != null)
                trackId = destTrackInfo.Id;
            else if (e.VerticalChange < 0)
                trackId = GetDragDropTrackId();

            return destTrackInfo;
        }

        /// <summary>
        /// Proposes the next track name while below the service's limit: 3 tracks with a maximum of
        /// 5 gives "Track4"; at the limit it returns an empty string.
        /// </summary>
        private string GetDragDropTrackId()
        {
            var maxCont = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetMaxCount();
            var materialTracks = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetAllTracks();
            if (materialTracks.Count < maxCont)
                return $"Track{materialTracks.Count + 1}";
            else
                return string.Empty;
        }

        /// <summary>
        /// True when any selected item shares the current item's clip content ID; items with no
        /// clip content never match.
        /// </summary>
        protected virtual bool IsRepeatSelectClip(List<TrackItemBaseModel> selectedTrackItems, TrackItemBaseModel currentTrackItem)
        {
            if (!selectedTrackItems.Any())
                return false;

            return selectedTrackItems.Any(s => s.ClipContent != null && currentTrackItem.ClipContent != null && s.ClipContent.ID == currentTrackItem.ClipContent.ID);
        }

        /// <summary>
        /// Clicks on an item in a locked track are swallowed before the base handler runs.
        /// </summary>
        protected override void OnPreviewMouseClick(MouseButtonEventArgs e)
        {
            var track = GetDestTrack(out TimeLineVm timeLinVm);
            if (track != null && track.IsLocked)
                return;

            base.OnPreviewMouseClick(e);
            var trackItemModel = DataContext as TrackItemBaseModel;
            if (trackItemModel != null)
            {
                var selectionService = SingletonBase<ServiceFactory>.Instance.SelectionService;
                var selectedTrackItems = selectionService.GetSelected().Select(s => s as TrackItemBaseModel).ToList();

                // Modifiers must match exactly, so Ctrl+Shift falls through to the default
                // single-select branch.
                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.Control:
                        if (!trackItemModel.IsSelected)
                            selectionService.SelectedAndNotify(trackItemModel);
                        else
                            selectionService.UnSelected(trackItemModel);
                        break;

                    // Shift extends from the last entry in the selection list to the clicked item,
                    // or single-selects when nothing is selected yet.
                    case ModifierKeys.Shift:
                        if (!selectedTrackItems.Any())
                            selectionService.SingleSelectedAndPropertyNotify(trackItemModel);
                        else
                        {
                            if (selectedTrackItems.LastOrDefault() is TrackItemBaseModel lastSelectModel)
                                selectionService.Selected(lastSelectModel, trackItemModel);
                        }
                        break;

                    default:
                        // A plain click on an item whose clip is already selected leaves the
                        // existing selection unchanged.
                        if (IsRepeatSelectClip(selectedTrackItems, trackItemModel))
                            return;

                        selectionService.SingleSelectedAndPropertyNotify(trackItemModel);
                        break;
                }
            }
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            var trackItemModel = DataContext as TrackItemBaseModel;
            // Sends the item model under the JumpToEditSession token; the payload is null when the
            // data context is not a TrackItemBaseModel.
            Messenger.Default.Send(trackItemModel, TimeLineTokenType.JumpToEditSession);
        }

        /// <summary>
        /// A drop counts as a change when it lands on another track or moved horizontally at all; a
        /// blank source id always gives false.
        /// </summary>
        public bool IsDropChanged(string srcTrackId, string destTrackId, DragCompletedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(srcTrackId))
                return false;
            if (destTrackId != srcTrackId || e.HorizontalChange != 0)
                return true;

            return false;
        }
    }
}
