/*
 * A horizontal thumbnail strip for a clip, with a draggable slider window over it. Once
 * ClipContent is set and the inner ListBox's ScrollViewer exists, it builds thumb models with
 * VideoThumbCreate and binds them. It then sizes three template parts: a left overlay, the slider
 * thumb and a right overlay. Dragging the slider shifts _sliderStart in strip pixels, scrolls the
 * viewer and resizes the overlays. It also maps the slider's position to a frame, which is
 * reported through OnFrameChange. If the ScrollViewer is not found yet, Initialize waits for the
 * next Loaded event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelneTro.Common.Utls;
using SelneTro.TemplateModulePT.Controls.VirtualizingThumb.Helper;
using SelneTro.TemplateModulePT.Models;
using SelneTro.UICommon.Helper;

namespace SelneTro.TemplateModulePT.Controls.VirtualizingThumb
{
    /// <summary>
    /// ThumbVirtualListBox.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbVirtualListBox : UserControl
    {
        /// <summary>
        /// Setting a non-null clip rebuilds the whole strip; setting null leaves the current strip
        /// as it is.
        /// </summary>
        public static readonly DependencyProperty ClipContentProperty = DependencyProperty.Register("ClipContent",
            typeof(ClipContentModel), typeof(ThumbVirtualListBox), new PropertyMetadata(null, OnClipContentChanged));

        private ObservableCollection<ThumbVirtualModel> _itemsSource;
        private Border _perOverlay;
        private Border _nextOverlay;
        private Thumb _sliderThumb;

        /// <summary>
        /// Pointer position in slider coordinates captured when a drag starts.
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Left edge of the slider in strip pixels; ScrollOverlay clamps it to 0 through
        /// _totalWidth - SliderWidth.
        /// </summary>
        private int _sliderStart;
        /// <summary>
        /// Drag distance accumulated for scrolling and clamped at zero; it is converted to a
        /// ScrollViewer offset in SetScrollViewerOffset.
        /// </summary>
        private double _scrollOffset;
        /// <summary>
        /// Strip length in pixels, item count × ItemWidth.
        /// </summary>
        private int _totalWidth;

        private ScrollViewer _scrollViewer;
        protected ScrollViewer ScrollViewer => _scrollViewer;
        
        /// <summary>
        /// Slider width in pixels covering ClipContent.Duration frames, computed in
        /// InitOverlayDefaultWidth.
        /// </summary>
        private int SliderWidth;
        public Action<int> OnFrameChange;
        /// <summary>
        /// Fixed 90-pixel width per thumb, used for every pixel-to-frame calculation in this
        /// control.
        /// </summary>
        public int ItemWidth => 90;
        public int ItemCount => _itemsSource.Count;

        public ClipContentModel ClipContent
        {
            get { return (ClipContentModel) GetValue(ClipContentProperty); }
            set { SetValue(ClipContentProperty, value); }
        }

        public int Frame { get; private set; }

        /// <summary>
        /// Requires ClipContent to be set.
        /// </summary>
        public int Duration => ClipContent.Duration;

        private static void OnClipContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thumb = d as ThumbVirtualListBox;
            if (thumb != null)
            {
                var clipContent = e.NewValue as ClipContentModel;
                if (clipContent != null)
                {
                    thumb.OnClipContentChanged(clipContent);
                }
            }
        }

        public ThumbVirtualListBox()
        {
            InitializeComponent();

            _itemsSource = new ObservableCollection<ThumbVirtualModel>();
        }

        /// <summary>
        /// Runs its search only until a ScrollViewer is found. The early return keeps the drag
        /// handlers from being attached twice. The overlay borders and the slider are looked up by
        /// name inside the first StackPanel under the ScrollViewer.
        /// </summary>
        private void FindOverlayControl()
        {
            if (_scrollViewer != null)
            {
                return;
            }

            _scrollViewer = ListBox.FindVisualChild<ScrollViewer>().FirstOrDefault();

            if (_scrollViewer == null)
            {
                return;
            }

            var stackPanel = _scrollViewer.FindVisualChild<StackPanel>().FirstOrDefault();

            var borders = stackPanel.FindVisualChild<Border>();

            _perOverlay = borders.FirstOrDefault(t => t.Name == "PerOverlay");

            _nextOverlay = borders.FirstOrDefault(t => t.Name == "NextOverlay");

            _sliderThumb = stackPanel.FindVisualChild<Thumb>().FirstOrDefault(t => t.Name == "SliderThumb");

            if (_sliderThumb != null)
            {
                _sliderThumb.DragStarted += Thumb_OnDragStarted;
                _sliderThumb.DragDelta += Thumb_OnDragDelta;
                _sliderThumb.DragCompleted += Thumb_OnDragCompleted;
            }
        }

        public void OnClipContentChanged(ClipContentModel clipContent)
        {
            Initialize();
        }

        private void Initialize()
        {
            if (ClipContent == null)
            {
                return;
            }

            FindOverlayControl();

            // The ScrollViewer does not exist yet. Removing the handler before adding it keeps
            // repeated clip changes before Loaded from queuing several initializations.
            if (_scrollViewer == null)
            {
                Loaded -= ThumbVirtualListBox_Loaded;
                Loaded += ThumbVirtualListBox_Loaded;
                return;
            }

            // The same collection instance is cleared and refilled, so the ListBox keeps its
            // binding to it.
            _itemsSource.Clear();

            // A scale of 1 means one frame per unit of thumb width.
            var thumbs = new VideoThumbCreate(ClipContent.SourceFileAddress, ClipContent.FpsLength, 1).CreateThumb();

            foreach (var t in thumbs)
            {
                _itemsSource.Add(t);
            }

            ListBox.ItemsSource = _itemsSource;

            _totalWidth = _itemsSource.Count * ItemWidth;

            InitOverlayDefaultWidth();
        }

        private void ThumbVirtualListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so it runs once per deferral.
            Loaded -= ThumbVirtualListBox_Loaded;
            Initialize();
        }

        private void InitOverlayDefaultWidth()
        {
            // Pixels per raw frame. Example: 12 thumbs make 1080 px, and with a raw FpsLength of
            // 1080 that is 1 px per frame, so a Duration of 300 gives a 300 px slider.
            var perUnitWidth = _totalWidth * 1.0 / ClipContent.RawModel.FpsLength;

            SliderWidth = (int) (perUnitWidth * ClipContent.Duration);

            // ActualWidth is 0 before layout, so the right overlay width is kept at zero or more.
            var viewWidth = (int) _scrollViewer.ActualWidth;

            // Starts with the slider at the left edge and the right overlay covering the remainder
            // of the viewport.
            _perOverlay.Width = 0;
            _sliderThumb.Width = SliderWidth;
            _nextOverlay.Width = Math.Max(0, viewWidth - SliderWidth);

            NotifyOnFrameChange();
        }

        private void Thumb_OnDragStarted(object sender, DragStartedEventArgs e)
        {
            _dragStartPoint = Mouse.GetPosition(_sliderThumb);
        }

        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var p = Mouse.GetPosition(_sliderThumb);

            // The horizontal pointer movement from the drag start point, truncated to whole
            // pixels, drives both the scroll offset and the slider position.
            var val = (int) (p.X - _dragStartPoint.X);

            SetScrollViewerOffset(val);

            ScrollOverlay(val);
        }

        private void Thumb_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps _sliderStart to 0..(_totalWidth - SliderWidth) so the slider stays inside the
        /// strip.
        /// </summary>
        private void ScrollOverlay(int offset)
        {
            // Example: with a 1080 px strip and a 300 px slider, a start of 700 moved by 100
            // becomes 800 and is clamped to 780.
            _sliderStart += offset;

            if (_sliderStart < 0)
            {
                _sliderStart = 0;
            }

            if (_sliderStart + SliderWidth > _totalWidth)
            {
                _sliderStart = _totalWidth - SliderWidth;
            }

            NotifyOnFrameChange();

            SetOverlayWidth();
        }

        private void NotifyOnFrameChange()
        {
            // Maps the slider's left edge proportionally onto raw frames. Example: start 540 of
            // 1080 with 1080 raw frames gives 540 / 1080 × 1079 = 539.5, truncated to 539.
            Frame = (int) ((_sliderStart / (_totalWidth * 1.0)) * (ClipContent.RawModel.FpsLength - 1));

            OnFrameChange?.Invoke(Frame);
        }

        /// <summary>
        /// Keeps the slider visually centred once the left overlay reaches half the free space.
        /// Example: with a 600 px viewport and a 300 px slider, per is 150. A start of 101 gives a
        /// 100 px left overlay. A start of 500 caps the left overlay at 150 and leaves 150 on the
        /// right.
        /// </summary>
        private void SetOverlayWidth()
        {
            int viewWidth = (int) _scrollViewer.ActualWidth;

            int per = (viewWidth - SliderWidth) / 2;

            int perWidth = _sliderStart - 1;

            if (perWidth >= per)
            {
                perWidth = per;
            }

            int totalWidth = _totalWidth;

            int frontWidth = _sliderStart - 1 - perWidth + viewWidth;

            int nextWidth = 0;

            // Near the end of the strip the viewport would run past _totalWidth. The right overlay
            // is then derived from the remaining strip after the slider, and the left overlay
            // takes what is left.
            if (frontWidth >= totalWidth)
            {
                totalWidth = frontWidth;

                nextWidth = totalWidth - (_sliderStart + SliderWidth);

                perWidth = viewWidth - nextWidth - SliderWidth;
            }

            if (perWidth < 0)
            {
                perWidth = 0;
            }

            // The three widths always sum to the viewport width before the right overlay is
            // clamped at zero.
            nextWidth = viewWidth - perWidth - SliderWidth;

            _perOverlay.Width = perWidth;

            _nextOverlay.Width = Math.Max(0, nextWidth);
        }

        /// <summary>
        /// Converts the accumulated drag distance into a ScrollViewer offset. Example: with a 600
        /// px viewport, a 300 px slider and a 1080 px strip, an offset below 300 keeps the view at
        /// 0. An offset of 500 gives back = 200, and with ScrollableWidth 480 the rate is 480 / 480
        /// = 1, so the viewer scrolls to 200.
        /// </summary>
        private void SetScrollViewerOffset(double offset)
        {
            var maxOffset = _totalWidth;

            _scrollOffset += offset;

            if (_scrollOffset < 0)
            {
                _scrollOffset = 0;
            }

            if (_scrollOffset > maxOffset)
            {
                // Overshooting the strip length resets the offset to the strip length minus the
                // slider width.
                _scrollOffset = maxOffset - _sliderThumb.Width;
            }

            var scrollStart = _scrollOffset;

            if (scrollStart < _scrollViewer.ActualWidth - _sliderThumb.Width)
            {
                scrollStart = 0;
            }

            var back = scrollStart - _sliderThumb.Width;

            if (back < 0)
            {
                back = 0;
            }

            var rate = _scrollViewer.ScrollableWidth / (maxOffset - _scrollViewer.ActualWidth);

            _scrollViewer.ScrollToHorizontalOffset(rate * back);
        }
    }
}
