/*
 * Lays out children by measuring each one with unlimited space and taking the largest extent,
 * Canvas style, while arrangement stays with StackPanel. It also carries a FramePerUnit scale.
 * Changing that scale redraws the linked TrackTimeTick. When the panel sits inside a ScrollViewer,
 * the change also schedules a scroll that brings the PlayLine back into view. TrackTimeTick and
 * its PlayLine need to be set before FramePerUnit changes, because the callback reads both
 * directly.
 */
using System.Windows;
using System.Windows.Controls;
using SelneTro.StoryTimelinePT.UiHelper;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    public class TrackPanel : StackPanel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // Measuring with infinite space lets each child report its full natural size instead
            // of being squeezed to the panel's constraint.
            Size infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

            // Global panel's maximum size
            Size globalMaxSize;

            // Starts at 0×0, so a panel with no children asks for no space.
            globalMaxSize = new Size();

            foreach (UIElement uiElement in InternalChildren)
            {
                if (uiElement is null)
                    continue;

                // Get uiElement measure
                uiElement.Measure(infiniteSize);

                // Compute the max size
                SetMaxSize(ref globalMaxSize, uiElement, constraint);
            }

            // The result is the largest child extent and may exceed the constraint.
            return globalMaxSize;
        }

        /// <summary>
        /// Grows size to cover one child's extent. Unset Canvas offsets read as NaN and are
        /// skipped. Example: a desired width of 50 with Left 20 gives 70; if Right is 10 and the
        /// available width is 200, the width becomes 190 instead.
        /// </summary>
        private void SetMaxSize(ref Size size, UIElement uiElement, Size available)
        {
            double left = Canvas.GetLeft(uiElement);
            double top = Canvas.GetTop(uiElement);
            double right = Canvas.GetRight(uiElement);
            double bottom = Canvas.GetBottom(uiElement);

            double width = uiElement.DesiredSize.Width;
            double height = uiElement.DesiredSize.Height;

            if (!double.IsNaN(left)) width += left;
            if (!double.IsNaN(top)) height += top;

            // Right and Bottom only count against a finite constraint, since infinity minus an
            // offset stays infinite.
            if (!double.IsNaN(right) && !double.IsPositiveInfinity(available.Width))
                width = available.Width - right;

            if (!double.IsNaN(bottom) && !double.IsPositiveInfinity(available.Height))
                height = available.Height - bottom;

            // Each dimension only grows, so the widest child and the tallest child may be
            // different elements.
            size.Width = System.Math.Max(size.Width, width);
            size.Height = System.Math.Max(size.Height, height);
        }
        public double FramePerUnit
        {
            get => (double)GetValue(FramePerUnitProperty);
            set => SetValue(FramePerUnitProperty, value);
        }

        /// <summary>
        /// Default 1.0; the change callback below keeps the ruler and the scroll position in step
        /// with it.
        /// </summary>
        public static readonly DependencyProperty FramePerUnitProperty =
            DependencyProperty.Register("FramePerUnit", typeof(double), typeof(TrackPanel),
                new PropertyMetadata(1.0, OnFramePerUnitChanged));

        private static void OnFramePerUnitChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            if (d is not TrackPanel trackPanel)
            {
                return;
            }

            trackPanel.TrackTimeTick.InvalidateVisual();
            if (VisualHelper.FindVisualParent<ScrollViewer>(trackPanel) is { } scroll)
            {
                // Flushes layout so that offsets and transforms reflect the new scale before they
                // are read.
                scroll.UpdateLayout();
                // The frame is captured now, before the deferred action runs.
                var position = trackPanel.TrackTimeTick.PlayLine.StartFrameIndex;
                // Background priority makes this run after pending layout and rendering work.
                scroll.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (position == 0)
                    {
                        scroll.ScrollToLeftEnd();
                    }
                    else
                    {
                        var offsetH = scroll.HorizontalOffset;
                        var startPoint = new Point(offsetH, 0);

                        // Maps the point at the current horizontal offset from PlayLine
                        // coordinates into the scroll viewer. When that point falls outside the
                        // span from HorizontalOffset to HorizontalOffset plus ActualWidth, its X
                        // becomes the new offset.
                        var point =
                            trackPanel.TrackTimeTick.PlayLine.TransformToVisual(scroll)
                                .Transform(startPoint);
                        if (point.X > scroll.ActualWidth + offsetH || point.X < offsetH)
                        {
                            scroll.ScrollToHorizontalOffset(point.X);
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        public TrackTimeTick TrackTimeTick
        {
            get => (TrackTimeTick)GetValue(TrackTimeTickProperty);
            set => SetValue(TrackTimeTickProperty, value);
        }

        public static readonly DependencyProperty TrackTimeTickProperty =
            DependencyProperty.Register("TrackTimeTick", typeof(TrackTimeTick), typeof(TrackPanel),
                new PropertyMetadata(null));
    }
}
