/*
 * A drag handle that moves a PlayLine along the timeline while seeking the player. On drag start
 * it records the player status and tells the player a drag has begun. Each horizontal delta
 * becomes a frame index, clamped at zero and to the visible or total range. That frame is written
 * to the PlayLine, sent to the player as a seek, and followed by auto-scroll. On completion, the
 * recorded status decides whether playback restarts or the preview edit is refreshed at the final
 * frame. All services come from the ServiceFactory singleton.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Models.Model.EnumType;
using SelneTro.StoryTimelinePT.Controls.Common;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.Views;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class PlayLineDragThumb : DragThumb
    {
        /// <summary>
        /// The player status captured at drag start. It starts as Play and keeps its last value if
        /// a drag begins with no TargetElement.
        /// </summary>
        private PlayStatus _previewPlayerStatus;
        /// <summary>
        /// Found on the first delta by walking up from the tick, then reused for later drags.
        /// </summary>
        private TimeLineView _timeLineView;
        /// <summary>
        /// Counts the deltas that land past the visible end within one drag; it sets the size of
        /// the forced forward step.
        /// </summary>
        private int _dragDeltaCount;

        public PlayLineDragThumb()
        {
            Cursor = Cursors.Hand;
            _previewPlayerStatus = PlayStatus.Play;
        }

        protected override bool CanDragDrop(System.Windows.UIElement element)
        {
            return true;
        }

        protected override void OnDragCompletedHandler(object sender, DragCompletedEventArgs e)
        {
            if (TargetElement is PlayLine playLine)
            {
                playLine.Opacity = 1;

                // The status recorded at drag start picks the ending: NotPlay calls Play, while
                // any other value pushes the final frame into the preview edit and notifies the
                // selected property edit.
                if (_previewPlayerStatus == PlayStatus.NotPlay)
                {
                    SingletonBase<ServiceFactory>.Instance.PlayerService
                        .Play();
                }
                else
                {
                    var frameIndex = playLine.StartFrameIndex;
                    SingletonBase<ServiceFactory>.Instance.PreviewEditService
                        .UpdatePreviewEdit(frameIndex);

                    SingletonBase<ServiceFactory>.Instance.CommonTrackItemService
                        .NotifySelectedPropertyEdit();
                }
            }
        }

        protected override void OnDragDeltaHandler(object sender, DragDeltaEventArgs e)
        {
            // Moves with no horizontal change are ignored.
            if (e.HorizontalChange == 0 || !(TargetElement is PlayLine playLine))
            {
                return;
            }

            var trackTimeTick = playLine.TrackTimeTick;
            if (!(trackTimeTick is TrackTimeTick timeTick))
            {
                return;
            }

            var canvasLeft = playLine.CanvasLeft;
            canvasLeft += e.HorizontalChange;


            // The new frame comes from the line's current x plus the delta, with negative frames
            // clamped to 0.
            var frameIndexChange = timeTick.ParseCanvasLeftToFrameIndex(canvasLeft);
            if (frameIndexChange < 0)
            {
                frameIndexChange = 0;
            }

            if (_timeLineView == null)
            {
                _timeLineView = timeTick.FindVisualParent<TimeLineView>();
            }

            var mainTrackTimeTick = _timeLineView.MainTrackTick;
            var displayStartWidth = mainTrackTimeTick.DisplayStartWidth;
            var displayWidth = mainTrackTimeTick.DisplayWidth;
            // Works out the visible window in frames. For example, if the display start maps to
            // frame 200 and the display width spans 100 frames, endFrameIndex is 300.
            var startFrameIndex = mainTrackTimeTick.ParseCanvasLeftToFrameIndex(displayStartWidth);
            var displayFrame = mainTrackTimeTick.ParseCanvasLeftToFrameIndex(displayWidth);
            var endFrameIndex = startFrameIndex + displayFrame;

            if (frameIndexChange > endFrameIndex)
            {
                // Beyond the main tick's last frame, the value clamps to that frame. Otherwise it
                // steps ahead of the current x by 20 px per counted delta, up to 300 px. So the
                // third delta moves 60 px, and the sixteenth moves 300 rather than 320.
                if (frameIndexChange >= mainTrackTimeTick.EndFrameIndex)
                {
                    frameIndexChange = mainTrackTimeTick.EndFrameIndex;
                }
                else
                {
                    _dragDeltaCount++;
                    var left = (_dragDeltaCount * 20) > 300 ? playLine.CanvasLeft + 300 : playLine.CanvasLeft + (_dragDeltaCount * 20);
                    frameIndexChange = timeTick.ParseCanvasLeftToFrameIndex(left);
                }
            }

            // This assignment fires the PlayLine's own repositioning callback.
            playLine.StartFrameIndex = frameIndexChange;

            var seekPlayerDto = new SeekPlayerDto
            {
                FrameIndex = frameIndexChange,
                SourceId = "StoryTimelinePT"
            };

            // The preview edit is switched on and the player is sought on every delta, so the
            // preview tracks the drag live. SourceId tags where the seek came from.
            SingletonBase<ServiceFactory>.Instance.PreviewEditService.SwitchPreviewEdit(true);
            SingletonBase<ServiceFactory>.Instance.PlayerService.Seek(seekPlayerDto);

            e.Handled = true;

            // Scrolls the timeline toward the new frame.
            _timeLineView?.DragTrackItemAutoScroll(frameIndexChange);
        }

        protected override void OnDragStartedHandler(object sender, DragStartedEventArgs e)
        {
            // Reset before the null check, so every drag starts with a fresh step count.
            _dragDeltaCount = 0;
            if (TargetElement == null)
            {
                return;
            }

            _previewPlayerStatus = SingletonBase<ServiceFactory>.Instance.PlayerService.GetPlayerStatus();
            SingletonBase<ServiceFactory>.Instance.PlayerService.DragStart();
        }
    }
}
