/*
 * Moves the owner's generic preview strip to follow the cursor when neither the filter nor the
 * transition handling applies. When snapping is allowed and a drag overlay exists, the strip is
 * shifted to the frame the view model suggests, and that frame is stored in
 * AutoAdsorptionFrameIndex for the drop to use.
 */
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Models;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.ViewModels;
using System.Windows;
using System.Windows.Controls;
using SelneTro.Infrastructure.Helpers;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    public class OtherDragOverlay
    {
        private readonly BaseDragOverlay _materialDragOverlay;

        public OtherDragOverlay(BaseDragOverlay materialDragOverlay)
        {
            _materialDragOverlay = materialDragOverlay;
            var trackTimeTick = _materialDragOverlay.TrackTimeTick;
        }

        public void DragEnter()
        {
            _materialDragOverlay.StackPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the hover flag on any video or picture item, shows the strip and places it at the
        /// cursor, or at the snapped position, 3 pixels from the top.
        /// </summary>
        public void DragOver( DragEventArgs  e)
        {
            var stackPanel = _materialDragOverlay.StackPanel;
            var trackItemControl = _materialDragOverlay.TrackItemControl;
            if (_materialDragOverlay.VideoImageTrackItem != null)
            {
                _materialDragOverlay.VideoImageTrackItem.DragOver = false;
            }

            stackPanel.Visibility = Visibility.Visible;
            var mousePosition = e.GetPosition(trackItemControl);
            mousePosition = SetTrackTimeTickMarker(e, mousePosition);
            stackPanel.Margin = new Thickness(mousePosition.X, 3, 0, 0);
        }

        /// <summary>
        /// 设置时间线刻度标尺的开始位置
        /// </summary>
        private Point SetTrackTimeTickMarker(DragEventArgs e, Point mousePosition)
        {
            //拖放到时间线上的时间点
            int beginFrameIndex = GetFrameIndex(e);
            // Reset on every move, so if no snap is found the drop falls back to the cursor frame.
            _materialDragOverlay.AutoAdsorptionFrameIndex = null;
            if (_materialDragOverlay.TrackTimeTick == null)
            {
                return mousePosition;
            }
            // The strip's rendered width converted to frames gives the dragged content's duration,
            // which the snap calculation needs.
            int currentDuration = _materialDragOverlay.TrackTimeTick.ParseWidthToFrames(_materialDragOverlay.StackPanel.ActualWidth);
            // 可以磁吸
            if (_materialDragOverlay.CanAdsorb != null)
            {
                // 支持磁吸且有拖动文件
                if (_materialDragOverlay.CanAdsorb.Value && _materialDragOverlay.HasDragOverlay)
                {
                    var trackAutoAdsorption = _materialDragOverlay.TimeLineVm.CalcDragMoveAutoAdsorption(
                        beginFrameIndex, currentDuration, ResizeDirection.Left);
                    if (trackAutoAdsorption!=null)
                    {
                        var markerFrameIndex = trackAutoAdsorption.TrackTimeTickMarkerFrameIndex;
                        // 磁吸对齐的结束位置
                        if (trackAutoAdsorption.IsBeginTimeMatch == false)
                        {
                            // When the match is on the end edge, the marker frame is where the
                            // content ends, so the duration is subtracted to get its start,
                            // floored at 0. Marker 300 with duration 120 gives start 180.
                            markerFrameIndex = System.Math.Max(0, markerFrameIndex - currentDuration);
                            if (trackAutoAdsorption.IsLeft==false && markerFrameIndex!=0)
                            {
                                markerFrameIndex = TimeConverter.GetFPSLength(markerFrameIndex);
                            }
                        }

                        // The frame distance between the snapped start and the cursor frame
                        // becomes a pixel offset. Begin 150 and marker 180 move the strip right by
                        // the width of 30 frames; a marker before the begin frame moves it left.
                        var offsetX = _materialDragOverlay.TimeLineVm.TrackTimeTickModel.ParseFrameIndexToCanvasLeft(System.Math.Abs(markerFrameIndex - beginFrameIndex));
                        if (markerFrameIndex > beginFrameIndex)
                        {
                            mousePosition.X += offsetX;
                        }
                        else
                        {
                            mousePosition.X -= offsetX;
                        }

                        _materialDragOverlay.AutoAdsorptionFrameIndex = markerFrameIndex;
                    }
                }
            }

            return mousePosition;
        }

        /// <summary>
        /// Returns -1 when there is no time tick, and the snap calculation still receives that
        /// value.
        /// </summary>
        protected int GetFrameIndex(DragEventArgs e)
        {
            var trackTimeTick = _materialDragOverlay.TrackTimeTick;
            if (trackTimeTick != null)
            {
                var trackItemControl = _materialDragOverlay.TrackItemControl;
                Point mousePoint = e.GetPosition(trackItemControl);
                return trackTimeTick.PositionToFrameIndex(mousePoint);
            }

            return -1;
        }
    }
}
