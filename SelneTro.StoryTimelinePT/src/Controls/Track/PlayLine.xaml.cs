/*
 * A playhead control on a Canvas whose horizontal position follows a frame index. Setting
 * StartFrameIndex, assigning a TrackTimeTick or changing FramePerUnit each ends in
 * CalculatePosition, which asks the tick to turn the frame into a canvas x and stores that x in
 * CanvasLeft. The CanvasLeft callback then moves the control so its centre sits on that x.
 * CalculateFrameIndex works the other way: it turns a left edge into a frame and writes
 * StartFrameIndex, which goes back through the same chain. Nothing moves until a TrackTimeTick is
 * set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.StoryTimelinePT.Service;
using SelneTro.StoryTimelinePT.Views;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class PlayLine : ContentControl
    {
        /// <summary>
        /// The converter between frames and canvas x. When a new tick arrives, the current
        /// StartFrameIndex is placed again using the new tick's mapping.
        /// </summary>
        public static readonly DependencyProperty TrackTimeTickProperty = DependencyProperty.Register(
            "TrackTimeTick", typeof(TrackTimeTick), typeof(PlayLine),
            new PropertyMetadata(null, OnTrackTimeTickPropertyChangedCallback));

        public TrackTimeTick TrackTimeTick
        {
            get => (TrackTimeTick)GetValue(TrackTimeTickProperty);
            set => SetValue(TrackTimeTickProperty, value);
        }

        private static void OnTrackTimeTickPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            if (!(d is PlayLine playLine))
            {
                return;
            }

            var startFrameIndex = playLine.StartFrameIndex;
            playLine.CalculatePosition(startFrameIndex);
        }

        /// <summary>
        /// The frame the line points at, 0 by default. Every change recomputes CanvasLeft through
        /// CalculatePosition.
        /// </summary>
        public static readonly DependencyProperty StartFrameIndexProperty = DependencyProperty.Register(
            "StartFrameIndex", typeof(int), typeof(PlayLine),
            new PropertyMetadata(0, OnStartFrameIndexPropertyChangedCallback));

        public int StartFrameIndex
        {
            get => (int)GetValue(StartFrameIndexProperty);
            set => SetValue(StartFrameIndexProperty, value);
        }

        private static void OnStartFrameIndexPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PlayLine playLine) || e.OldValue == e.NewValue)
            {
                return;
            }

            playLine.CalculatePosition((int)e.NewValue);
        }

        /// <summary>
        /// Stored only. It has no callback, so changing it never moves the line.
        /// </summary>
        public static readonly DependencyProperty EndFrameIndexProperty = DependencyProperty.Register(
            "EndFrameIndex", typeof(int), typeof(PlayLine), new PropertyMetadata(0));

        public int EndFrameIndex
        {
            get => (int)GetValue(EndFrameIndexProperty);
            set => SetValue(EndFrameIndexProperty, value);
        }

        /// <summary>
        /// The canvas x of the line's centre, not of its left edge.
        /// </summary>
        public static readonly DependencyProperty CanvasLeftProperty = DependencyProperty.Register(
            "CanvasLeft", typeof(double), typeof(PlayLine), new PropertyMetadata(0.0,
                OnCanvasLeftPropertyChangedCallback));

        public double CanvasLeft
        {
            get => (double)GetValue(CanvasLeftProperty);
            set => SetValue(CanvasLeftProperty, value);
        }

        private static void OnCanvasLeftPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PlayLine playLine) || e.NewValue == e.OldValue)
            {
                return;
            }

            var actualWidth = playLine.Width;
            // Shifts left by half of Width so the centre lands on CanvasLeft. For example,
            // CanvasLeft 100 with Width 10 gives Canvas.Left 95.
            Canvas.SetLeft(playLine, ((double)e.NewValue) - (actualWidth / 2));
        }

        /// <summary>
        /// Defaults to 1.0. A change reruns CalculatePosition with the current StartFrameIndex; the
        /// frame-to-x conversion itself comes from TrackTimeTick.
        /// </summary>
        public static readonly DependencyProperty FramePerUnitProperty = DependencyProperty.Register(
            "FramePerUnit", typeof(double), typeof(PlayLine), new PropertyMetadata(1.0,
                OnFramePerUnitPropertyChangedCallback));

        public double FramePerUnit
        {
            get => (double)GetValue(FramePerUnitProperty);
            set => SetValue(FramePerUnitProperty, value);
        }

        private static void OnFramePerUnitPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PlayLine playLine) || e.NewValue == e.OldValue)
            {
                return;
            }

            var frameIndex = playLine.StartFrameIndex;
            playLine.CalculatePosition(frameIndex);
        }

        /// <summary>
        /// Returns without any change while no tick is set. A frame set before that keeps its value
        /// and is placed when the tick's callback runs.
        /// </summary>
        private void CalculatePosition(int frameIndex)
        {
            if (!(TrackTimeTick is TrackTimeTick trackTick))
            {
                return;
            }

            var canvasLeft = trackTick.ParseFrameIndexToCanvasLeft(frameIndex);
            CanvasLeft = canvasLeft;
        }

        public static readonly DependencyProperty CanSplitProperty = DependencyProperty.Register(
            "CanSplit", typeof(bool), typeof(PlayLine), new PropertyMetadata(false));

        public bool CanSplit
        {
            get => (bool)GetValue(CanSplitProperty);
            set => SetValue(CanSplitProperty, value);
        }

        /// <summary>
        /// Stored for bindings, with no callback. This class never reads CanSplit or runs
        /// SplitCommand itself.
        /// </summary>
        public static readonly DependencyProperty SplitCommandProperty = DependencyProperty.Register(
            "SplitCommand", typeof(ICommand), typeof(PlayLine), new PropertyMetadata());

        public ICommand SplitCommand
        {
            get => (ICommand)GetValue(SplitCommandProperty);
            set => SetValue(SplitCommandProperty, value);
        }

        public void CalculateFrameIndex(double canvasLeft)
        {
            if (!(TrackTimeTick is TrackTimeTick trackTick))
            {
                return;
            }

            //默认是 0.5个实际按钮 宽度。
            canvasLeft += (Width / 2);
            // Adding half of Width turns the left edge back into the centre before converting. For
            // example, a left of 95 with Width 10 converts x 100. Writing StartFrameIndex then
            // snaps CanvasLeft to that frame's exact x through the callback.
            var frameIndex = trackTick.ParseCanvasLeftToFrameIndex(canvasLeft);

            StartFrameIndex = frameIndex;
        }

        /// <summary>
        /// Places the line again at its current frame using the tick's present mapping, without
        /// changing StartFrameIndex.
        /// </summary>
        internal void Refresh()
        {
            CalculatePosition(StartFrameIndex);
        }
    }
}
