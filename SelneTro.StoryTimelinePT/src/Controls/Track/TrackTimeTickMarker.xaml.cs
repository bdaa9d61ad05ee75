/*
 * A marker on a Canvas placed at the x of a frame, using the same scheme as the playhead. A new
 * TrackTimeTick, a CurrentFrameIndex change or a FramePerUnit change each calls CalculatePosition.
 * That method converts the frame through the tick into CanvasLeft. The CanvasLeft callback then
 * shifts the control left by half its Width so its centre sits on that x. Unlike the playhead, it
 * has no conversion from a position back to a frame.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class TrackTimeTickMarker : ContentControl
    {
        /// <summary>
        /// Assigning a new tick places the marker again at its current frame using the new mapping.
        /// </summary>
        public static readonly DependencyProperty TrackTimeTickProperty = DependencyProperty.Register(
            "TrackTimeTick", typeof(TrackTimeTick), typeof(TrackTimeTickMarker),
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

            if (!(d is TrackTimeTickMarker trackTimeTickMarker))
            {
                return;
            }

            var frameIndex = trackTimeTickMarker.CurrentFrameIndex;
            trackTimeTickMarker.CalculatePosition(frameIndex);
        }

        /// <summary>
        /// Defaults to 0. Its change callback, OnStartFrameIndexPropertyChangedCallback, moves the
        /// marker to the new frame.
        /// </summary>
        public static readonly DependencyProperty CurrentFrameIndexProperty = DependencyProperty.Register(
            "CurrentFrameIndex", typeof(int), typeof(TrackTimeTickMarker),
            new PropertyMetadata(0, OnStartFrameIndexPropertyChangedCallback));

        public int CurrentFrameIndex
        {
            get => (int)GetValue(CurrentFrameIndexProperty);
            set => SetValue(CurrentFrameIndexProperty, value);
        }

        private static void OnStartFrameIndexPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TrackTimeTickMarker trackTimeTickMarker) || e.OldValue == e.NewValue)
            {
                return;
            }

            trackTimeTickMarker.CalculatePosition((int)e.NewValue);
        }


        /// <summary>
        /// The canvas x of the marker's centre, not of its left edge.
        /// </summary>
        public static readonly DependencyProperty CanvasLeftProperty = DependencyProperty.Register(
            "CanvasLeft", typeof(double), typeof(TrackTimeTickMarker), new PropertyMetadata(0.0,
                OnCanvasLeftPropertyChangedCallback));

        public double CanvasLeft
        {
            get => (double)GetValue(CanvasLeftProperty);
            set => SetValue(CanvasLeftProperty, value);
        }

        private static void OnCanvasLeftPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TrackTimeTickMarker trackTimeTickMarker) || e.NewValue == e.OldValue)
            {
                return;
            }

            var actualWidth = trackTimeTickMarker.Width;
            // Centres the marker on CanvasLeft. For example, CanvasLeft 240 with Width 12 gives
            // Canvas.Left 234.
            Canvas.SetLeft(trackTimeTickMarker, ((double)e.NewValue) - (actualWidth / 2));
        }

        public static readonly DependencyProperty FramePerUnitProperty = DependencyProperty.Register(
            "FramePerUnit", typeof(double), typeof(TrackTimeTickMarker), new PropertyMetadata(1.0,
                OnFramePerUnitPropertyChangedCallback));

        public double FramePerUnit
        {
            get => (double)GetValue(FramePerUnitProperty);
            set => SetValue(FramePerUnitProperty, value);
        }

        /// <summary>
        /// Reruns CalculatePosition with the current frame. The conversion itself comes from
        /// TrackTimeTick.
        /// </summary>
        private static void OnFramePerUnitPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TrackTimeTickMarker trackTimeTickMarker) || e.NewValue == e.OldValue)
            {
                return;
            }

            var frameIndex = trackTimeTickMarker.CurrentFrameIndex;
            trackTimeTickMarker.CalculatePosition(frameIndex);
        }

        private void CalculatePosition(int frameIndex)
        {
            // Without a tick, nothing is placed; the frame keeps its value until a tick is
            // assigned.
            if (!(TrackTimeTick is TrackTimeTick trackTick))
            {
                return;
            }

            var canvasLeft = trackTick.ParseFrameIndexToCanvasLeft(frameIndex);
            CanvasLeft = canvasLeft;
        }
    }
}
