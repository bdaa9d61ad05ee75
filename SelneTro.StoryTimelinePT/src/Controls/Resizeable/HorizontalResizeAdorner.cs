/*
 * Places a left and a right resize thumb on a timeline track item and turns a finished thumb drag
 * into a frame trim. Moving the mouse over the adorner enables the thumbs only while the track
 * under the mouse is not locked; that track is looked up once and then cached. When either thumb
 * finishes a drag, the horizontal change is converted to frames through the item's time tick. If
 * the thumb snapped to a frame, that frame is used instead. The result goes, as a trim DTO, to the
 * service for the item's type; video and image items pick a main-track or normal trim by their
 * track.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.StoryTimelinePT.Controls.Track;
using SelneTro.StoryTimelinePT.Controls.TrackItem;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Image;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Text;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;

namespace SelneTro.StoryTimelinePT.Controls.Resizeable
{
    /// <summary>
    /// 水平调整拖动控件提示框
    /// </summary>
    public class HorizontalResizeAdorner : Adorner
    {
        /// <summary>
        /// 左右 Thumb 的集合容器
        /// </summary>
        private VisualCollection _visualCollection;

        /// <summary>
        /// 左侧 Thumb
        /// </summary>
        private HorizontalResizeThumb _leftThumb;

        /// <summary>
        /// 右侧 Thumb
        /// </summary>
        private HorizontalResizeThumb _rightThumb;

        /// <summary>
        /// 缓存的轨道信息
        /// </summary>
        private TrackBaseModel _trackItem;

        /// <summary>
        /// Thumb的厚度
        /// </summary>
        private readonly double _thumbThickness = 4D;

        /// <summary>
        /// 水平调整拖动控件提示框 构造
        /// </summary>
        /// <param name="adornedElement"></param>
        public HorizontalResizeAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Adorners are often made not hit-test visible; this one must receive mouse input so
            // its thumbs can be dragged and the mouse-move handler runs.
            this.IsHitTestVisible = true;
            CreateResizeThumbCollection();
        }

        /// <summary>
        /// 创建左右 Thumb 集合
        /// </summary>
        private void CreateResizeThumbCollection()
        {
            // A VisualCollection owned by this adorner makes the thumbs its visual children;
            // VisualChildrenCount and GetVisualChild expose them so WPF measures, arranges and
            // renders them.
            _visualCollection = new VisualCollection(this);

            // Both thumbs share one completion callback; each passes its own direction, which
            // selects whether the change trims the left or the right edge.
            _leftThumb = new HorizontalResizeThumb(this.AdornedElement, ResizeDirection.Left, OnResizeThumbCompletedAction);
            _visualCollection.Add(_leftThumb);

            _rightThumb = new HorizontalResizeThumb(this.AdornedElement, ResizeDirection.Right, OnResizeThumbCompletedAction);
            _visualCollection.Add(_rightThumb);

            // Preview mouse move runs before the thumbs handle the event, so their enabled state
            // is refreshed before any drag can begin.
            this.PreviewMouseMove += HorizontalResizeAdorner_PreviewMouseMove;
        }

        private void HorizontalResizeAdorner_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // 获取目标轨道类型
            var mouseUpTrackItem = GetDestTrack(AdornedElement); //获取鼠标所在的轨道位置
            var dragStartTrackModel = mouseUpTrackItem; //鼠标起始的轨道信息
            // The thumbs stay enabled when no track is found, and are disabled only when a track
            // exists and is locked.
            _leftThumb.IsEnabled = dragStartTrackModel == null || !dragStartTrackModel.IsLocked;
            _rightThumb.IsEnabled = _leftThumb.IsEnabled;
        }

        /// <summary>
        /// Counts only the two thumbs; the adorner draws nothing else.
        /// </summary>
        protected override int VisualChildrenCount => _visualCollection.Count;

        protected override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each thumb is 8 units wide (thickness 4 plus 4). The left one starts at -4 so it
            // straddles the left edge. The right one starts 6 units in from the right edge; with
            // width 100 it spans 94 to 102.
            _leftThumb?.Arrange(new Rect(new Point(0 - _thumbThickness, 0), new Size(_thumbThickness + 4, finalSize.Height)));
            _rightThumb?.Arrange(new Rect(new Point(finalSize.Width - 6, 0), new Size(_thumbThickness + 4, finalSize.Height)));
            return base.ArrangeOverride(finalSize);
        }

        private void OnResizeThumbCompletedAction(DragCompletedEventArgs e, ResizeDirection resizeDirection)
        {
            // Trimming needs a TrackItemBase with a time tick, because the tick is what turns
            // pixels into frames; without either, the drag changes nothing.
            if (!(AdornedElement is TrackItemBase trackItemBase)) return;
            var timetick = TrackItemBase.GetTrackTimeTick(trackItemBase);
            if (timetick == null) return;

            int trimLeftFrame = 0, trimRightFrame = 0;
            // The pixel change is converted through DpiUtil.ConvertToWpfWidth before the tick
            // turns it into frames.
            double offsetHorizontal = DpiUtil.ConvertToWpfWidth(e.HorizontalChange);
            // Only Left and Right produce a trim from the drag distance; the other directions
            // leave both trims at 0, and a value outside the enum throws.
            switch (resizeDirection)
            {
                case ResizeDirection.Left:
                    trimLeftFrame = timetick.ParseWidthToFrames(offsetHorizontal);
                    break;
                case ResizeDirection.Right:
                    trimRightFrame = timetick.ParseWidthToFrames(offsetHorizontal);
                    break;
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                case ResizeDirection.TopLeft:
                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                case ResizeDirection.BottomRight:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resizeDirection), resizeDirection, null);
            }

            // A missing model, or one flagged IsNotFound, stops here, before any service is
            // called.
            if (!(trackItemBase.DataContext is TrackItemBaseModel trackItemModel)
                || trackItemModel.IsNotFound) return;

            // A snapped frame from a thumb replaces the distance-based value. For example, left
            // snapped at 120 with start 100 gives trimLeft 20, and right snapped at 180 with end
            // 200 gives trimRight -20. The left thumb is checked first.
            if (_leftThumb.CurrentFrameIndex != null)
            {
                trimLeftFrame = _leftThumb.CurrentFrameIndex.Value - trackItemModel.TrackStartFrameIndex;
            }
            else if (_rightThumb.CurrentFrameIndex != null)
            {
                trimRightFrame = _rightThumb.CurrentFrameIndex.Value - trackItemModel.TrackEndFrameIndex;
            }
            // Picks the service by item type. None and Transition items are left unchanged, and an
            // unlisted type throws.
            switch (trackItemModel.TrackItemType)
            {
                case TrackItemType.None:
                    break;
                case TrackItemType.VideoTrackItem:
                    DoVideoTrackItemTrim(trackItemModel.Id, trackItemModel.TrackId, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.ImageTrackItem:
                    DoImageTrackItemTrim(trackItemModel.Id, trackItemModel.TrackId, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.AudioTrackItem:
                    DoAudioTrackItemTrim(trackItemModel.Id, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.TextTrackItem:
                    // Text items pass the whole model, because the text trim also needs TrackId
                    // and IsVideoText; the as cast yields null if the model is not a
                    // TextTrackItemModel.
                    DoTextTrackItemTrim(trackItemModel as TextTrackItemModel, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.FilterTrackItem:
                    DoFilterTrackItemTrim(trackItemModel.Id, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.EffectTrackItem:
                    DoEffectTrackItemTrim(trackItemModel.Id, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.TransitionTrackItem:
                    break;
                case TrackItemType.MotionTrackItem:
                    DoMotionTrackItemTrim(trackItemModel.Id, trimLeftFrame, trimRightFrame);
                    break;
                case TrackItemType.ElementTrackItem:
                    DoElementTrackItemTrim(trackItemModel.Id, trimLeftFrame, trimRightFrame);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // 视频轨道项裁剪处理
        private void DoVideoTrackItemTrim(string trackItemId, string trackId, int trimLeftFrame, int trimRightFrame)
        {
            // 裁剪视频TrackItem
            var track = ServiceFactory.Instance.MaterialTrackService.GetTrackById(trackId);
            // A track id that resolves to no track aborts the trim without calling any service.
            if (track == null) return;

            // Main-track items use MainTrim, whose DTO carries no TrackId; items on other tracks
            // use Trim with the track id.
            if (track.IsMain)
            {
                var dto = new MainTrimVideoTrackItemDto()
                {
                    Id = trackItemId,
                    TrimLeft = trimLeftFrame,
                    TrimRight = trimRightFrame,
                };
                ServiceFactory.Instance.VideoTrackItemService.MainTrim(dto);
            }
            else
            {
                var dto = new TrimVideoTrackItemDto()
                {
                    Id = trackItemId,
                    TrackId = trackId,
                    TrimLeft = trimLeftFrame,
                    TrimRight = trimRightFrame,
                };
                ServiceFactory.Instance.VideoTrackItemService.Trim(dto);
            }
        }

        // 图片轨道项裁剪处理
        private void DoImageTrackItemTrim(string trackItemId, string trackId, int trimLeftFrame, int trimRightFrame)
        {

            // 裁剪图片TrackItem
            var track = ServiceFactory.Instance.MaterialTrackService.GetTrackById(trackId);
            if (track == null) return;

            // Same main-track or normal split as for video, using the image DTOs and service.
            if (track.IsMain)
            {
                var dto = new MainTrimImageTrackItemDto()
                {
                    Id = trackItemId,
                    TrimLeft = trimLeftFrame,
                    TrimRight = trimRightFrame,
                };
                ServiceFactory.Instance.ImageTrackItemService.MainTrim(dto);
            }
            else
            {
                var dto = new TrimImageTrackItemDto()
                {
                    Id = trackItemId,
                    TrackId = trackId,
                    TrimLeft = trimLeftFrame,
                    TrimRight = trimRightFrame,
                };
                ServiceFactory.Instance.ImageTrackItemService.Trim(dto);
            }
        }

        // 音频轨道项裁剪处理
        private void DoAudioTrackItemTrim(string trackItemId, int trimLeftFrame, int trimRightFrame)
        {

            // Audio, filter, effect, motion and element trims need no track lookup; their DTOs
            // carry only the id and the two frame trims.
            var dto = new TrimAudioTrackItemDto()
            {
                Id = trackItemId,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            ServiceFactory.Instance.AudioTrackItemService.Trim(dto);
        }

        // 文字轨道项裁剪处理
        private void DoTextTrackItemTrim(TextTrackItemModel trackItemModel, int trimLeftFrame, int trimRightFrame)
        {
            //主轨道上的视频文字走主轨道裁剪，其余走普通裁剪
            var track = ServiceFactory.Instance.MaterialTrackService.GetTrackById(trackItemModel.TrackId);
            var dto = new TrimTextTrackItemDto()
            {
                Id = trackItemModel.Id,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            // Only video text on the main track uses the main-track text trim. If the track
            // cannot be found, the clip goes through the normal text trim.
            if (trackItemModel.IsVideoText && track != null && track.IsMain)
            {
                ServiceFactory.Instance.TextTrackItemService.MainTrackTextTrim(dto);
            }
            else
            {
                ServiceFactory.Instance.TextTrackItemService.Trim(dto);
            }
        }

        // 滤镜轨道项裁剪处理
        private void DoFilterTrackItemTrim(string trackItemId, int trimLeftFrame, int trimRightFrame)
        {
            var dto = new TrimFilterTrackItemDto()
            {
                Id = trackItemId,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            ServiceFactory.Instance.FilterTrackItemService.Trim(dto);
        }

        // 效果轨道项裁剪处理
        private void DoEffectTrackItemTrim(string trackItemId, int trimLeftFrame, int trimRightFrame)
        {
            var dto = new TrimEffectTrackItemDto()
            {
                Id = trackItemId,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            ServiceFactory.Instance.EffectTrackItemService.Trim(dto);
        }

        // 动作轨道项裁剪处理
        private void DoMotionTrackItemTrim(string trackItemId, int trimLeftFrame, int trimRightFrame)
        {
            var dto = new TrimMotionTrackItemDto()
            {
                Id = trackItemId,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            ServiceFactory.Instance.MotionTrackItemService.Trim(dto);
        }

        // 贴纸轨道项裁剪处理
        private void DoElementTrackItemTrim(string trackItemId, int trimLeftFrame, int trimRightFrame)
        {
            var dto = new TrimElementTrackItemDto()
            {
                Id = trackItemId,
                TrimLeft = trimLeftFrame,
                TrimRight = trimRightFrame,
            };
            ServiceFactory.Instance.ElementTrackItemService.Trim(dto);
        }

        //查找dependencyObject所在轨道的DataContext
        public TrackBaseModel GetDestTrack(DependencyObject dependencyObject)
        {
            // Once a track has been found, the same model is returned for the rest of this
            // adorner's life without another hit test. Null results are not cached, so a failed
            // lookup is tried again on the next call.
            if (_trackItem != null) return _trackItem;

            var trackPanel = VisualHelper.FindVisualParent<TrackPanel>(dependencyObject);
            if (trackPanel == null) return null;
            // Hit-tests the track panel at the current mouse position. The track is the
            // DataContext of the TrackItemControl that contains the hit visual, which is not
            // necessarily the track of the adorned element.
            var pos = Mouse.GetPosition(trackPanel);
            var hit = VisualTreeHelper.HitTest(trackPanel, pos);
            if (hit == null) return null;
            var trackItemControl = VisualHelper.FindVisualParent<TrackItemControl>(hit.VisualHit);
            var track = trackItemControl?.DataContext as TrackBaseModel;
            if (track == null) return null;
            _trackItem = track;
            return _trackItem;
        }
    }
}
