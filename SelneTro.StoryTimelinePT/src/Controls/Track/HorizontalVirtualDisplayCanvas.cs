/*
 * Panel for item containers laid out horizontally by an attached Left value, built to realize,
 * measure and arrange only the children inside a display window set by DisplayLeft and
 * DisplayWidth. Measure computes the visible item range, generates and inserts any missing
 * containers in item order, then removes containers outside the range. Arrange places each
 * remaining child at its Left, at the top, using its render size. Changes to a child's Left
 * invalidate arrangement only when the child overlaps the window before or after the move.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SelneTro.StoryTimelinePT.Helper;
using SelneTro.StoryTimelinePT.Controls.Track;

namespace SelneTro.StoryTimelinePT.Controls.Track
{
    /// <summary>
    /// A canvas that can determine its children's visible region and arrange only those children.
    /// </summary>
    public class HorizontalVirtualDisplayCanvas : VirtualizingPanel
    {
        /// <summary>
        /// Only validated values may be finite or NaN. A change re-arranges the parent panel only
        /// when the child overlaps the displayed range before or after the change.
        /// </summary>
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(HorizontalVirtualDisplayCanvas),
                                                         new FrameworkPropertyMetadata(double.NaN, OnPositioningChanged),
                                                         DoubleUtil.IsDoubleFiniteOrNaN);

        /// <summary>
        /// Width of the display window in pixels; changes re-run measure so the visible range is
        /// recomputed.
        /// </summary>
        public static readonly DependencyProperty DisplayWidthProperty =
            DependencyProperty.Register("DisplayWidth", typeof(double), typeof(HorizontalVirtualDisplayCanvas),
                                                         new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure),
                                                         DoubleUtil.IsDoubleFiniteOrNaN);

        /// <summary>
        /// Left edge of the display window in the panel's coordinates; changes also re-run measure.
        /// </summary>
        public static readonly DependencyProperty DisplayLeftProperty =
            DependencyProperty.Register("DisplayLeft", typeof(double), typeof(HorizontalVirtualDisplayCanvas),
                                                         new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure),
                                                         DoubleUtil.IsDoubleFiniteOrNaN);

        public double DisplayWidth
        {
            get
            {
                return Convert.ToDouble(GetValue(HorizontalVirtualDisplayCanvas.DisplayWidthProperty));
            }
            set
            {
                SetValue(HorizontalVirtualDisplayCanvas.DisplayWidthProperty, value);
            }
        }

        public double DisplayLeft
        {
            get
            {
                return Convert.ToDouble(GetValue(HorizontalVirtualDisplayCanvas.DisplayLeftProperty));
            }
            set
            {
                SetValue(HorizontalVirtualDisplayCanvas.DisplayLeftProperty, value);
            }
        }

        public static double GetLeft(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (double)element.GetValue(LeftProperty);
        }

        public static void SetLeft(UIElement element, double length)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(LeftProperty, length);
        }

        /// <summary>
        /// Uses the current render width for both the old and new positions. With window 100 to 600
        /// and width 50, moving from 700 to 800 stays outside and is skipped, while moving from 700
        /// to 550 overlaps and re-arranges.
        /// </summary>
        private static void OnPositioningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;

            if (element == null)
                return;

            // The element's visual parent must be this panel type for the change to matter.
            HorizontalVirtualDisplayCanvas panel = VisualTreeHelper.GetParent(element) as HorizontalVirtualDisplayCanvas;

            // no panel or parent not loaded yet so no need to determine whether need re-arrange
            if (panel == null)
                return;

            double elementLeft = HorizontalVirtualDisplayCanvas.GetLeft(element);
            double elementWidth = element.RenderSize.Width;
            double oldLeft = (double)e.OldValue;

            //only re-arrange when item has been in or out of now displayed region
            if ((elementLeft + elementWidth < panel.DisplayLeft ||
                elementLeft > (panel.DisplayLeft+panel.DisplayWidth)) &&
                (oldLeft + elementWidth < panel.DisplayLeft ||
                oldLeft > (panel.DisplayLeft+panel.DisplayWidth)))
                return;

            panel.InvalidateArrange();
        }

        /// <summary>
        /// Gets the range of children that intersect with the render area.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            //recalculate all information
            ComputeVisibleChildIndex(out _firstVisibleChildIndex, out _lastVisibleChildIndex);

            // we may have not yet loaded parent so no need to determine visible children
            if (_firstVisibleChildIndex == -1 &&
                _lastVisibleChildIndex == -1)
                return availableSize;

            // if required create/add new visible children and measure
            MeasureChild(availableSize, _firstVisibleChildIndex, _lastVisibleChildIndex);

            // recycle/remove any no longer visible containers
            CleanUpItems(_firstVisibleChildIndex, _lastVisibleChildIndex);

            return availableSize;
        }

        private void ComputeVisibleChildIndex(out int firstVisibleChildIndex, out int lastVisibleChildIndex)
        {
            firstVisibleChildIndex = -1;
            lastVisibleChildIndex = -1;

            ItemsControl.GetItemsOwner(this);
        }

        /// <summary>
        /// Realizes item containers from first to last in item order. startPos is the child slot
        /// for the first item: an offset of 0 means that item already has a container at Index;
        /// otherwise the new one belongs just after Index.
        /// </summary>
        private void MeasureChild(Size availableSize, int firstVisibleChildIndex, int lastVisibleChildIndex)
        {
            var children = InternalChildren;
            var generator = ItemContainerGenerator;

            GeneratorPosition startGeneratorPos = generator.GeneratorPositionFromIndex(firstVisibleChildIndex);
            int startPos = startGeneratorPos.Offset == 0 ? startGeneratorPos.Index : startGeneratorPos.Index + 1;

            // Starting at a realized item is allowed, so existing containers are returned with
            // newlyRealized false and only measured again.
            using (generator.StartAt(startGeneratorPos, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleChildIndex; itemIndex <= lastVisibleChildIndex; itemIndex++, startPos++)
                {
                    UIElement child = null;

                    bool newlyRealized;

                    child = (UIElement)generator.GenerateNext(out newlyRealized);

                    if (newlyRealized)
                    {
                        // Figure out if we need to insert the child at the end or somewhere in the middle
                        if (startPos >= children.Count)
                            AddInternalChild(child);
                        else
                            InsertInternalChild(startPos, child);

                        generator.PrepareItemContainer(child);
                    }

                    child?.Measure(availableSize);
                }
            }
        }

        /// <summary>
        /// Walks children from the end so each removal does not shift the indexes still to be
        /// visited; each child slot is mapped back to its item index to test the range.
        /// </summary>
        private void CleanUpItems(int firstVisibleChildIndex, int lastVisibleChildIndex)
        {
            var children = InternalChildren;
            var generator = ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < firstVisibleChildIndex || itemIndex > lastVisibleChildIndex)
                {
                    generator.Remove(childGeneratorPos, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        int _firstVisibleChildIndex = -1;
        int _lastVisibleChildIndex = -1;

        /// <summary>
        /// Without a computed visible range nothing is arranged.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            //no need to arrange when visible children haven't been calculated.
            if (_firstVisibleChildIndex == -1 &&
                _lastVisibleChildIndex == -1)
                return arrangeSize;

            ArrangeChild(_firstVisibleChildIndex, _lastVisibleChildIndex);

            return arrangeSize;
        }

        private void ArrangeChild(int firstVisibleChildIndex, int lastVisibleChildIndex)
        {
            if (firstVisibleChildIndex < 0 || lastVisibleChildIndex < 0)
                return;

            for (int itemIndex = firstVisibleChildIndex; itemIndex <= lastVisibleChildIndex; itemIndex++)
            {
                if (itemIndex >= firstVisibleChildIndex &&
                    itemIndex <= lastVisibleChildIndex)
                {
                    UIElement child;

                    // Child slot equals item index minus the first visible index, which holds only
                    // while the children are exactly the visible range in item order.
                    child = InternalChildren[itemIndex - firstVisibleChildIndex];

                    double x = GetLeft(child);
                    Size s = child.RenderSize;
                    // Every child is placed at y 0 with its last render size, not its desired
                    // size.
                    Rect r = new Rect(x, 0, s.Width, s.Height);
                    child.Arrange(r);
                }
            }
        }
    }
}
