/*
 * Canvas that draws one vertical level line per AudioVisualTickModel into a single DrawingVisual.
 * Any change to the brush, the item source or the tick height redraws the whole set. Each line
 * rises from the bottom edge at TickHeight to a height scaled by the item's PercentValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Audio
{
    /// <summary>
    /// 音频框显示刻度线
    /// </summary>
    public class AudioVisualTick : Canvas
    {
        #region 依赖属性

        /// <summary>
        /// Defaults to black.
        /// </summary>
        public static readonly DependencyProperty TickBrushProperty = DependencyProperty.Register(
            nameof(TickBrush), typeof(Brush), typeof(AudioVisualTick),
            new PropertyMetadata(Brushes.Black, OnTickBrushPropertyChangedCallback));

        public Brush TickBrush
        {
            get => (Brush)GetValue(TickBrushProperty);
            set => SetValue(TickBrushProperty, value);
        }

        private static void OnTickBrushPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not AudioVisualTick control || e.OldValue == e.NewValue)
            {
                return;
            }

            control.DrawTick();
        }

        /// <summary>
        /// Items that are not AudioVisualTickModel are skipped when drawing. Redrawing is triggered
        /// by assigning this property; the code here subscribes to no collection-change events.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(AudioVisualTick),
            new PropertyMetadata(null, OnItemsSourcePropertyChangedCallback));

        public System.Collections.IEnumerable ItemsSource
        {
            get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private static void OnItemsSourcePropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not AudioVisualTick control || e.OldValue == e.NewValue)
            {
                return;
            }

            control.DrawTick();
        }

        /// <summary>
        /// Defaults to 20, which is both the baseline y and the full line length.
        /// </summary>
        public static readonly DependencyProperty TickHeightProperty = DependencyProperty.Register(
            nameof(TickHeight), typeof(double), typeof(AudioVisualTick),
            new PropertyMetadata(20d, OnTickHeightPropertyChangedCallback));

        public double TickHeight
        {
            get => (double)GetValue(TickHeightProperty);
            set => SetValue(TickHeightProperty, value);
        }

        private static void OnTickHeightPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not AudioVisualTick control || e.OldValue == e.NewValue)
            {
                return;
            }

            control.DrawTick();
        }

        #endregion

        /// <summary>
        /// Holds the drawn lines; GetVisualChild returns it at index 0.
        /// </summary>
        private readonly DrawingVisual _drawingVisual;

        public AudioVisualTick()
        {
            VisualEdgeMode = EdgeMode.Unspecified;
            Children.Add(new Grid());

            _drawingVisual = new DrawingVisual();
            AddVisualChild(_drawingVisual);
        }

        private void DrawTick()
        {
            if (_drawingVisual == null)
            {
                return;
            }

            // RenderOpen replaces the previous drawing, so returning with a null source leaves the
            // canvas with no lines.
            using var drawingContext = _drawingVisual.RenderOpen();
            if (ItemsSource == null)
            {
                return;
            }

            var pen = new Pen
            {
                Thickness = 1,
                Brush = TickBrush,
            };
            // The pen is frozen before use in the drawing.
            pen.Freeze();

            var tickHeight = TickHeight;
            foreach (var item in ItemsSource)
            {
                if (item is not AudioVisualTickModel m)
                {
                    continue;
                }

                // With TickHeight 20 and PercentValue 0.25 the line runs from y 15 to y 20, so it
                // is 5 tall; PercentValue 1 spans the full height.
                var p1 = new Point(m.CanvasLeft, tickHeight * (1 - m.PercentValue));
                var p2 = new Point(m.CanvasLeft, tickHeight);
                drawingContext.DrawLine(pen, p1, p2);
            }
        }

        /// <summary>
        /// Index 0 maps to the drawing visual; other indexes use the canvas's own lookup.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return _drawingVisual;
            }

            return base.GetVisualChild(index);
        }
    }
}
