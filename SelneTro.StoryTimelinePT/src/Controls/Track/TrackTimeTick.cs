/*
 * Draws a time ruler into a private DrawingVisual and converts between frame indices and canvas x
 * positions. Every appearance or range property routes its change into DrawTimeTick, which
 * rebuilds the whole drawing. That method also sets the control's Width from the frame range, and
 * it only draws the ticks inside the window given by DisplayStartWidth and DisplayWidth once
 * CanDisplay is true. The conversion helpers treat FramePerUnit as frames per pixel and offset
 * positions by TimeTickMarginLeft. A left click turns the x position into a frame, seeks the
 * player through the service factory, and moves the PlayLine to that frame.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SelneTro.StoryTimelinePT.Converters;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.UiHelper;
using SelneTro.StoryTimelinePT.ViewModels;
using SelneTro.Common.Base;
namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class TrackTimeTick : Canvas
    {
        public static readonly DependencyProperty TimeTickTextBrushProperty =
            DependencyProperty.Register("TimeTickTextBrush", typeof(Brush), typeof(TrackTimeTick),
                new PropertyMetadata(Brushes.Gray, OnTimeTickTextBrushPropertyChangedCallback));

        public static readonly DependencyProperty TrackPanelProperty =
            DependencyProperty.Register("TrackPanel", typeof(TrackPanel), typeof(TrackTimeTick),
                new PropertyMetadata(null, OnTrackPanelPropertyChangedCallback));

        public static readonly DependencyProperty TimeTickTextFontFamilyProperty =
            DependencyProperty.Register("TimeTickTextFontFamily", typeof(FontFamily), typeof(TrackTimeTick),
                new PropertyMetadata(new FontFamily("ArialMT"), OnTimeTickTextFontFamilyPropertyChangedCallback));

        public static readonly DependencyProperty TimeTickTextFontSizeProperty =
            DependencyProperty.Register("TimeTickTextFontSize", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(14d, OnTimeTickTextFontSizePropertyChangedCallback));

        public static readonly DependencyProperty TimeTickTextDisplayIntervalProperty =
            DependencyProperty.Register("TimeTickTextDisplayInterval", typeof(int), typeof(TrackTimeTick),
                new PropertyMetadata(5, OnTimeTickTextDisplayIntervalPropertyChangedCallback));

        public static readonly DependencyProperty StartFrameIndexProperty =
            DependencyProperty.Register("StartFrameIndex", typeof(int), typeof(TrackTimeTick),
                new PropertyMetadata(0, OnStartFrameIndexPropertyChangedCallback));

        public static readonly DependencyProperty EndFrameIndexProperty =
            DependencyProperty.Register("EndFrameIndex", typeof(int), typeof(TrackTimeTick),
                new PropertyMetadata(100, OnEndFrameIndexPropertyChangedCallback));

        /// <summary>
        /// Pixel spacing between neighbouring ticks, default 25.
        /// </summary>
        public static readonly DependencyProperty WidthPerTimeTickProperty =
            DependencyProperty.Register("WidthPerTimeTick", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(25d, OnWidthPerTimeTickPropertyChangedCallback));

        /// <summary>
        /// Frames per pixel, default 1; the drawing, every conversion helper and the Updated toggle
        /// all depend on it.
        /// </summary>
        public static readonly DependencyProperty FramePerUnitProperty =
            DependencyProperty.Register("FramePerUnit", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(1.0, OnFramePerUnitPropertyChangedCallback));

        public static readonly DependencyProperty FpsProperty =
            DependencyProperty.Register("Fps", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(25.0, OnFpsPropertyChangedCallback));

        public static readonly DependencyProperty TimeTickThicknessProperty =
            DependencyProperty.Register("TimeTickThickness", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(1d, OnTimeTickThicknessPropertyCallback));

        public static readonly DependencyProperty TimeTickBrushProperty =
            DependencyProperty.Register("TimeTickBrush", typeof(Brush), typeof(TrackTimeTick),
                new PropertyMetadata(Brushes.Black, OnTimeTickBrushPropertyChangedCallback));

        public static readonly DependencyProperty TimeTickHeightProperty =
            DependencyProperty.Register("TimeTickHeight", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(20d, OnTimeTickHeightPropertyChangedCallback));

        /// <summary>
        /// Pixel offset of tick 0 from the left edge, which every frame to x conversion adds.
        /// </summary>
        public static readonly DependencyProperty TimeTickMarginLeftProperty =
            DependencyProperty.Register("TimeTickMarginLeft", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(10.0, OnTimeTickMarginLeftPropertyChangedCallback));

        /// <summary>
        /// Has no callback; it is switched off and back on around redraws caused by FramePerUnit or
        /// margin changes.
        /// </summary>
        public static readonly DependencyProperty UpdatedProperty =
            DependencyProperty.Register("Updated", typeof(bool), typeof(TrackTimeTick),
                new PropertyMetadata(false));

        public static readonly DependencyProperty PlayLineProperty =
            DependencyProperty.Register("PlayLine", typeof(PlayLine), typeof(TrackTimeTick), new PropertyMetadata());

        /// <summary>
        /// Left edge, in pixels, of the window in which ticks are drawn.
        /// </summary>
        public static readonly DependencyProperty DisplayStartWidthProperty =
            DependencyProperty.Register("DisplayStartWidth", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(0d, OnDisplayStartWidthPropertyChangedCallback));

        /// <summary>
        /// Width, in pixels, of that window.
        /// </summary>
        public static readonly DependencyProperty DisplayWidthProperty =
            DependencyProperty.Register("DisplayWidth", typeof(double), typeof(TrackTimeTick),
                new PropertyMetadata(0d, OnDisplayWidthPropertyChangedCallback));

        /// <summary>
        /// Until true, DrawTimeTick sets Width and leaves the drawing empty.
        /// </summary>
        public static readonly DependencyProperty CanDisplayProperty =
            DependencyProperty.Register("CanDisplay", typeof(bool), typeof(TrackTimeTick),
                new PropertyMetadata(false, OnCanDisplayPropertyChangedCallback));

        /// <summary>
        /// Holds the whole ruler drawing; each redraw replaces its content.
        /// </summary>
        private readonly DrawingVisual _drawingVisual;

        public Brush TimeTickTextBrush
        {
            get => (Brush)GetValue(TimeTickTextBrushProperty);
            set => SetValue(TimeTickTextBrushProperty, value);
        }

        private static void OnTimeTickTextBrushPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public TrackPanel TrackPanel
        {
            get => (TrackPanel)GetValue(TrackPanelProperty);
            set => SetValue(TrackPanelProperty, value);
        }

        private static void OnTrackPanelPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
        }

        public FontFamily TimeTickTextFontFamily
        {
            get => (FontFamily)GetValue(TimeTickTextFontFamilyProperty);
            set => SetValue(TimeTickTextFontFamilyProperty, value);
        }

        private static void OnTimeTickTextFontFamilyPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double TimeTickTextFontSize
        {
            get => (double)GetValue(TimeTickTextFontSizeProperty);
            set => SetValue(TimeTickTextFontSizeProperty, value);
        }

        private static void OnTimeTickTextFontSizePropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public int TimeTickTextDisplayInterval
        {
            get => (int)GetValue(TimeTickTextDisplayIntervalProperty);
            set => SetValue(TimeTickTextDisplayIntervalProperty, value);
        }

        private static void OnTimeTickTextDisplayIntervalPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public int StartFrameIndex
        {
            get => (int)GetValue(StartFrameIndexProperty);
            set => SetValue(StartFrameIndexProperty, value);
        }

        private static void OnStartFrameIndexPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public int EndFrameIndex
        {
            get => (int)GetValue(EndFrameIndexProperty);
            set => SetValue(EndFrameIndexProperty, value);
        }

        private static void OnEndFrameIndexPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double WidthPerTimeTick
        {
            get => (double)GetValue(WidthPerTimeTickProperty);
            set => SetValue(WidthPerTimeTickProperty, value);
        }

        private static void OnWidthPerTimeTickPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double FramePerUnit
        {
            get => (double)GetValue(FramePerUnitProperty);
            set => SetValue(FramePerUnitProperty, value);
        }

        private static void OnFramePerUnitPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            // Each assignment notifies bindings, so anything watching Updated sees it go false and
            // come back true once the redraw is finished.
            trackTimeTick.Updated = false;
            trackTimeTick.DrawTimeTick();
            trackTimeTick.Updated = true;
        }

        public double Fps
        {
            get => (double)GetValue(FpsProperty);
            set => SetValue(FpsProperty, value);
        }

        private static void OnFpsPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double TimeTickThickness
        {
            get => (double)GetValue(TimeTickThicknessProperty);
            set => SetValue(TimeTickThicknessProperty, value);
        }

        private static void OnTimeTickThicknessPropertyCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public Brush TimeTickBrush
        {
            get => (Brush)GetValue(TimeTickBrushProperty);
            set => SetValue(TimeTickBrushProperty, value);
        }

        private static void OnTimeTickBrushPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double TimeTickHeight
        {
            get => (double)GetValue(TimeTickHeightProperty);
            set => SetValue(TimeTickHeightProperty, value);
        }

        private static void OnTimeTickHeightPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double TimeTickMarginLeft
        {
            get => (double)GetValue(TimeTickMarginLeftProperty);
            set => SetValue(TimeTickMarginLeftProperty, value);
        }

        private static void OnTimeTickMarginLeftPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            // Same off and on signal as for FramePerUnit, since the margin shifts every frame to x
            // conversion.
            trackTimeTick.Updated = false;
            trackTimeTick.DrawTimeTick();
            trackTimeTick.Updated = true;
        }

        public bool Updated
        {
            get => (bool)GetValue(UpdatedProperty);
            set => SetValue(UpdatedProperty, value);
        }

        public PlayLine PlayLine
        {
            get => (PlayLine)GetValue(PlayLineProperty);
            set => SetValue(PlayLineProperty, value);
        }

        public double DisplayStartWidth
        {
            get => (double)GetValue(DisplayStartWidthProperty);
            set => SetValue(DisplayStartWidthProperty, value);
        }

        private static void OnDisplayStartWidthPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public double DisplayWidth
        {
            get => (double)GetValue(DisplayWidthProperty);
            set => SetValue(DisplayWidthProperty, value);
        }

        private static void OnDisplayWidthPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public bool CanDisplay
        {
            get => (bool)GetValue(CanDisplayProperty);
            set => SetValue(CanDisplayProperty, value);
        }

        private static void OnCanDisplayPropertyChangedCallback(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TrackTimeTick trackTimeTick || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTick.DrawTimeTick();
        }

        public TrackTimeTick()
        {
            VisualEdgeMode = EdgeMode.Unspecified;

            // Panel reports one visual child per entry in Children, and GetVisualChild returns the
            // DrawingVisual for index 0. This single Grid entry is what makes the drawing
            // reachable for rendering.
            Children.Add(new Grid());

            _drawingVisual = new DrawingVisual();
            // Registers the drawing as a visual child so it joins the visual tree for hit testing
            // and rendering.
            AddVisualChild(_drawingVisual);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var position = e.GetPosition(this);
            // Clicks only act when the DataContext is a TimeLineVm; the view model's model
            // performs the x to frame conversion.
            if (DataContext is TimeLineVm timeLineVm)
            {
                var pos = timeLineVm.TrackTimeTickModel.ParseCanvasLeftToFrameIndex(position.X);
                // Preview editing is switched off before the seek and then updated at the same
                // frame, tagged with this control's source id.
                SingletonBase<ServiceFactory>.Instance.PreviewEditService.SwitchPreviewEdit(false);
                var seekPlayerDto = new SeekPlayerDto() { FrameIndex = pos, SourceId = "StoryTimelinePT" };
                SingletonBase<ServiceFactory>.Instance.PlayerService.Seek(seekPlayerDto);
                SingletonBase<ServiceFactory>.Instance.PreviewEditService.UpdatePreviewEdit(seekPlayerDto.FrameIndex, null, false);

                // The PlayLine is looked up once among the visual descendants and kept in the
                // property for later clicks.
                if (PlayLine is null)
                {
                    PlayLine = VisualHelper.FindVisualChild<PlayLine>(this).FirstOrDefault();
                }

                if (PlayLine is not null)
                {
                    PlayLine.StartFrameIndex = pos;
                }
            }
        }

        private void DrawTimeTick()
        {
            // Guards calls that arrive before the constructor has created the visual.
            if (_drawingVisual is null)
            {
                return;
            }

            var offsetTextY = 5;
            var dull = Brushes.Transparent;
            // RenderOpen throws away the previous content, so each early return below leaves the
            // ruler empty rather than stale.
            using (var dc = _drawingVisual.RenderOpen())
            {
                var typeface = new Typeface(TimeTickTextFontFamily, FontStyles.Normal, FontWeights.Normal,
                    FontStretches.Normal);

                var widthPerTimeTick = WidthPerTimeTick;
                var frameTimeTick = FramePerUnit;
                // A zero spacing or scale would make unitWidth zero and every tick count infinite.
                if (widthPerTimeTick == 0 || frameTimeTick == 0)
                {
                    return;
                }

                // Frames covered by one tick interval. Example: a spacing of 25 and FramePerUnit 1
                // give 25 frames per tick; a range of 0 to 100 then gives ceil(100 / 25) = 4
                // ticks.
                var unitWidth = widthPerTimeTick * frameTimeTick;
                var maxTimeTick = Math.Ceiling(((EndFrameIndex - StartFrameIndex)) / unitWidth);

                var timeTickTextDisInterval = TimeTickTextDisplayInterval;
                var pen = new Pen { Thickness = TimeTickThickness, Brush = TimeTickBrush };
                pen.Freeze();
                // A sample glyph in a transparent brush is measured only for its line height, so
                // unlabelled ticks line up with labelled ones.
                var text = new FormattedText("p",
                    CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    TimeTickTextFontSize,
                    dull);
                var timeTickTextHeight = text.Height;
                var timeTickHeight = TimeTickHeight;
                // 坐标轴 位置居中对齐刻度
                var marginLeft = TimeTickMarginLeft;
                // 时间(s) = frame / fps
                var fps = Fps;

                // Continuing the example, Width = 10 + 4 × 25 = 110. It is set even when nothing
                // is drawn, so scroll hosts can size the content.
                Width = TimeTickMarginLeft + maxTimeTick * widthPerTimeTick;

                if (!CanDisplay)
                {
                    return;
                }

                // The first tick at or left of the window, the last one at or just right of it.
                // Example: start 60, width 100 and a spacing of 25 give ticks 2 to 6 inclusive,
                // and the loop bound is inclusive.
                var start = Math.Floor((DisplayStartWidth * frameTimeTick) / unitWidth);
                var end = start + Math.Ceiling((DisplayWidth * frameTimeTick) / unitWidth);
                for (var i = start; i <= end; i++)
                {
                    // i is a double here. With an interval of 0 the remainder is NaN, the test
                    // fails, and no tick gets a label.
                    if (i % timeTickTextDisInterval == 0)
                    {
                        // The label shows the frame count at tick i. With 25 frames per tick, tick
                        // 10 is labelled from 250 frames at the given fps.
                        text = new FormattedText(TimeFrameConverter.ParseFramesByUintToString(i * unitWidth, fps),
                            CultureInfo.CurrentUICulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            TimeTickTextFontSize,
                            TimeTickTextBrush);
                        var textHeight = text.Height;
                        // Labels are centred on their tick; tick 0 moves one more pixel left, next
                        // to the margin edge.
                        dc.DrawText(text, i == 0
                            ? new Point(marginLeft - text.Width / 2 - 1, 0 + offsetTextY)
                            : new Point((marginLeft) + i * widthPerTimeTick - text.Width / 2,
                                0 + offsetTextY));
                        //时间轴
                        dc.DrawLine(pen, new Point((marginLeft) + i * widthPerTimeTick, textHeight + offsetTextY),
                        new Point((marginLeft) + i * widthPerTimeTick,
                            textHeight + timeTickHeight + offsetTextY));
                    }
                    else
                    {
                        // 时间轴
                        var startPoint = new Point((marginLeft) + i * widthPerTimeTick,
                            timeTickTextHeight + timeTickHeight / 2 + offsetTextY);
                        // Unlabelled ticks are half height and end at the same baseline as the
                        // full ones.
                        var endPoint = new Point((marginLeft) + i * widthPerTimeTick,
                            timeTickTextHeight + timeTickHeight + offsetTextY);

                        // Every fifth tick is drawn at full height even when it carries no label.
                        if (i % 5 == 0)
                        {
                            startPoint = new Point((marginLeft) + i * widthPerTimeTick,
                                timeTickTextHeight + offsetTextY);
                        }

                        dc.DrawLine(pen, startPoint, endPoint);

                    }

                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is answered with the drawing visual; other indices fall back to Canvas.
            return index == 0 ? _drawingVisual : base.GetVisualChild(index);
        }

        /// <summary>
        ///     根据帧位置转为画布的偏移量
        /// </summary>
        public double ParseFrameIndexToCanvasLeft(int frameIndex)
        {
            // A NaN scale falls back to 1 and a NaN margin to 0; a scale of 0 is not replaced.
            // Example: frame 40 with FramePerUnit 2 and margin 10 gives 40 / 2 + 10 = 30.
            var timeTickValue = double.IsNaN(FramePerUnit) ? 1 : FramePerUnit;
            var timeTickMarginLeft = double.IsNaN(TimeTickMarginLeft) ? 0 : TimeTickMarginLeft;
            return frameIndex / timeTickValue + timeTickMarginLeft;
        }

        /// <summary>
        ///     根据画布的偏移量转为帧位置
        /// </summary>
        public int ParseCanvasLeftToFrameIndex(double canvasLeft)
        {
            var timeTickValue = FramePerUnit;
            if (timeTickValue == 0)
            {
                timeTickValue = 1;
            }
            // Inverse of ParseFrameIndexToCanvasLeft, rounded to the nearest frame. Example: x
            // 30.6, margin 10 and FramePerUnit 2 give 20.6 × 2 = 41.2, so frame 41. A zero scale
            // is treated as 1.
            return (int)Math.Round((canvasLeft - TimeTickMarginLeft) * timeTickValue);
        }

        /// <summary>
        ///     计算从帧位置开始与结束帧宽度
        /// </summary>
        public double CalculateWidth(int startFrameIndex, int endFrameIndex)
        {
            // A reversed range yields 0.
            if (endFrameIndex < startFrameIndex)
            {
                return 0;
            }

            var timeTickValue = FramePerUnit;
            if (timeTickValue == 0)
            {
                return 0;
            }
            // Both ends are counted. Example: frames 10 to 19 are 10 frames, and with FramePerUnit
            // 2 that is 5 pixels.
            return (endFrameIndex - startFrameIndex + 1) / timeTickValue;
        }

        /// <summary>
        ///     将宽度(长度)转为帧位置
        /// </summary>
        public int ParseWidthToFrames(double width)
        {
            // A NaN scale gives 0 frames for any width.
            var timeTickValue = double.IsNaN(FramePerUnit) ? 0 : FramePerUnit;
            // Truncates downward. Example: width 7.9 with FramePerUnit 2 gives 15.8, so 15 frames.
            return (int)Math.Floor(width * timeTickValue);
        }


        /// <summary>
        ///     将宽度(长度)转为帧位置（四舍五入）
        /// </summary>
        public int ParseWidthToFramesAutoAdsorption(double width)
        {
            var timeTickValue = double.IsNaN(FramePerUnit) ? 0 : FramePerUnit;
            // Rounds instead of flooring, so 7.9 gives 16 frames. Math.Round's default rounds
            // midpoints to even, so 2.5 becomes 2.
            return (int)Math.Round(width * timeTickValue);
        }


        /// <summary>
        ///     将帧转为宽度
        /// </summary>
        public double ParseFramesToWidth(double frames)
        {
            var timeTickValue = FramePerUnit;
            // A NaN scale gives a width of 0; a zero scale is not guarded here.
            if (double.IsNaN(timeTickValue))
            {
                return 0;
            }

            return frames / timeTickValue;
        }

        public int PositionToFrameIndex(Point position)
        {
            var tracks = SingletonBase<ServiceFactory>.Instance.MaterialTrackService.GetAllTracks();
            var audioTracks = SingletonBase<ServiceFactory>.Instance.AudioTrackService.GetAllTracks();
            // Returns frame 0 when no material or audio track holds any item, which includes
            // having no tracks at all, because All is true on an empty sequence.
            if (tracks.All(s => s.TrackItems.Count == 0) &&
                audioTracks.All(s => s.TrackItems.Count == 0))
            {
                return 0;
            }

            var index = ParseCanvasLeftToFrameIndex(position.X);
            // Positions left of the margin convert to negative frames and are clamped to frame 0.
            if (index < 0)
            {
                index = 0;
            }

            return index;
        }
    }
}
