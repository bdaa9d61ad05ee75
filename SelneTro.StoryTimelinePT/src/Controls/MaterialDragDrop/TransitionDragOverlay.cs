/*
 * Places the transition preview next to the video or picture item under the cursor and picks its
 * TransitionType. It applies only when the first dragged material is 转场, and enter and over behave
 * the same way. It finds items that touch the hovered item's start and end with no gap and picks a
 * side from them. When the cursor is within half a strip of a shared boundary, the strip snaps to
 * straddle it. The result goes into the owner's TransitionType, which the drop then uses.
 */
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.StoryTimelinePT.Controls.MaterialDragDrop
{
    internal class TransitionDragOverlay
    {
        private readonly MaterialDragOverlay _materialDragOverlay;
        public TransitionDragOverlay(MaterialDragOverlay materialDragOverlay)
        {
            _materialDragOverlay = materialDragOverlay;
        }

        /// <summary>
        /// Returning true tells MaterialDragOverlay to skip OtherDragOverlay.
        /// </summary>
        public bool DragOverVideoImage(DragEventArgs e)
        {
            if (IsTransitionDragDropTrack())
            {
                SetTransitionDragOverPosition(e);
                return true;
            }

            return false;
        }

        public bool DragEnterVideoImage(DragEventArgs e)
        {
            if (IsTransitionDragDropTrack())
            {
                SetTransitionDragOverPosition(e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否为转场拖放到卡片分组
        /// </summary>
        private bool IsTransitionDragDropTrack()
        {
            // Only the first material is checked, so a list that starts with a 转场 item counts as a
            // transition drag whatever follows it.
            var dragMaterial = _materialDragOverlay.MaterialModelList?.FirstOrDefault();
            if (dragMaterial != null)
            {
                if (dragMaterial._Type == MaterialType.转场)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetTransitionDragOverPosition(DragEventArgs e)
        {
            // The default is 交叉, and it is still stored when no item is under the cursor.
            TransitionType transitionType = TransitionType.交叉;
            var videoImageTrackItem = _materialDragOverlay.VideoImageTrackItem;
            var stackPanel = _materialDragOverlay.StackPanel;
            var materialTrack = _materialDragOverlay.MaterialTrack;
            var timeTick = _materialDragOverlay.TrackTimeTick;
            if (videoImageTrackItem != null)
            {
                Point mousePoint = e.GetPosition(materialTrack);
                int currentFrame = timeTick.ParseWidthToFrames(mousePoint.X);

                var track = ServiceFactory.Instance.MaterialTrackService.GetAllTracks()
                    .FirstOrDefault(t => t.Id == videoImageTrackItem.TrackId);
                if (track != null)
                {
                    // 查找前卡片
                    var beforeTiem = track.TrackItems.FirstOrDefault(t =>
                        t.TrackEndFrameIndex == videoImageTrackItem.TrackStartFrameIndex - 1&&
                        (
                            t.TrackItemType == TrackItemType.视频 ||
                            t.TrackItemType == TrackItemType.图片 ||
                            t.TrackItemType == TrackItemType.临时预览));
                    // 查找后卡片
                    var afterTiem = track.TrackItems.FirstOrDefault(t =>
                        t.TrackStartFrameIndex == videoImageTrackItem.TrackEndFrameIndex + 1&&
                        (
                            t.TrackItemType == TrackItemType.视频 ||
                            t.TrackItemType == TrackItemType.图片 ||
                            t.TrackItemType == TrackItemType.临时预览));
                    // Splits the item for the side choice: start 100 with duration 50 gives 125.
                    var middleFrame = videoImageTrackItem.TrackStartFrameIndex +
                                      videoImageTrackItem.Duration / 2;

                    // 拖入
                    double left = 0;
                    // Only a neighbor before places the strip at the item's start with 前. Only a
                    // neighbor after right-aligns it to the item's end with 后. Neither hides the
                    // strip.
                    if (beforeTiem != null && afterTiem == null)
                    {
                        // 右侧
                        left = timeTick.ParseFramesToWidth(videoImageTrackItem.TrackStartFrameIndex);
                        transitionType = TransitionType.前;
                    }
                    else if (beforeTiem == null && afterTiem != null)
                    {
                        // 左侧
                        left = timeTick.ParseFramesToWidth(videoImageTrackItem.TrackEndFrameIndex) -
                               stackPanel.Width;
                        transitionType = TransitionType.后;
                    }
                    else
                    {
                        stackPanel.Visibility = Visibility.Collapsed;
                    }

                    // With both neighbors, a cursor at or before the middle frame picks the start
                    // side: with middle 125, frame 125 gives 前 and frame 126 gives 后.
                    if (beforeTiem != null && afterTiem != null)
                    {
                        if (currentFrame <= middleFrame)
                        {
                            // 右侧
                            left = timeTick.ParseFramesToWidth(videoImageTrackItem.TrackStartFrameIndex);
                            transitionType = TransitionType.前;
                        }
                        else
                        {
                            // 左侧
                            left = timeTick.ParseFramesToWidth(videoImageTrackItem.TrackEndFrameIndex) -
                                   stackPanel.Width;
                            transitionType = TransitionType.后;
                        }
                    }

                    // 吸附
                    if (beforeTiem != null)
                    {
                        // The window is centered on the item's start and is one strip wide. With
                        // start 100 and a 20-frame strip it covers 90..110, and inside it the
                        // strip is centered on the neighbor's end as 交叉.
                        int left1 =
                            videoImageTrackItem.TrackStartFrameIndex -
                            timeTick.ParseWidthToFrames(stackPanel.Width / 2);
                        int left2 = left1 +
                                    timeTick.ParseWidthToFrames(stackPanel.Width);
                        if (currentFrame >= left1 && currentFrame <= left2)
                        {
                            left = timeTick.ParseFramesToWidth(beforeTiem.TrackEndFrameIndex) -
                                   stackPanel.Width / 2;
                            transitionType = TransitionType.交叉;
                        }
                    }

                    // The end boundary is checked last, so when both windows contain the cursor
                    // the end side wins.
                    if (afterTiem != null)
                    {
                        int right1 = videoImageTrackItem.TrackEndFrameIndex -
                                     timeTick.ParseWidthToFrames(stackPanel.Width / 2);
                        int right2 = right1 + timeTick.ParseWidthToFrames(stackPanel.Width);
                        if (currentFrame >= right1 && currentFrame <= right2)
                        {
                            left = timeTick.ParseFramesToWidth(videoImageTrackItem.TrackEndFrameIndex) -
                                   stackPanel.Width / 2;
                            transitionType = TransitionType.交叉;
                        }
                    }

                    // A left of exactly 0 counts as no placement and hides the strip.
                    if (left != 0)
                    {
                        stackPanel.Margin = new Thickness(left, 3, 0, 0);
                        stackPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        stackPanel.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    stackPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                stackPanel.Visibility = Visibility.Collapsed;
            }

            _materialDragOverlay.TransitionType = transitionType;
        }
    }
}
