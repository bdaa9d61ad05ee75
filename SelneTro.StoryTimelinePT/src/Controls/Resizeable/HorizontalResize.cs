/*
 * Shows or hides a horizontal resize adorner on any element through the IsResizeable attached
 * property. Setting the property runs IsResizeableChanged. That handler finds the element's
 * adorner layer and either adds a new HorizontalResizeAdorner or removes the element's adorners.
 * If no layer exists yet and the flag is being turned on, the add waits for the element's first
 * Loaded event.
 */
using System.Windows;
using System.Windows.Documents;

namespace SelneTro.StoryTimelinePT.Controls.Resizeable
{
    public class HorizontalResize
    {
        /// <summary>
        /// Defaults to false, so the change callback runs only when a set value changes the
        /// effective value.
        /// </summary>
        public static readonly DependencyProperty IsResizeableProperty =
        DependencyProperty.RegisterAttached("IsResizeable", typeof(bool),
            typeof(HorizontalResize), new PropertyMetadata(false, IsResizeableChanged));

        public static bool GetIsResizeable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsResizeableProperty);
        }

        public static void SetIsResizeable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsResizeableProperty, value);
        }

        /// <summary>
        /// Works only when an adorner layer is found; if none is found yet, turning the flag on
        /// waits for the element to be loaded and tries again then.
        /// </summary>
        static void IsResizeableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element)) return;
            if (e.OldValue == e.NewValue) return;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
            {
                if ((bool)e.NewValue && element is FrameworkElement fe)
                {
                    // Starts as null so the lambda can refer to itself and unsubscribe, which
                    // makes the handler run once.
                    RoutedEventHandler onLoaded = null;
                    onLoaded = (s, args) =>
                    {
                        fe.Loaded -= onLoaded;
                        var loadedLayer = AdornerLayer.GetAdornerLayer(fe);
                        // Reads the flag again because it may have been set back to false before
                        // the element loaded; without this check an adorner would be added anyway.
                        if (loadedLayer != null && GetIsResizeable(fe))
                            loadedLayer.Add(new HorizontalResizeAdorner(fe));
                    };
                    fe.Loaded += onLoaded;
                }
                return;
            }
            if ((bool)e.NewValue)
            {
                HorizontalResizeAdorner adorner = new HorizontalResizeAdorner(element);
                layer.Add(adorner);
            }
            else
            {
                // Removes every adorner this layer holds for the element, not only resize
                // adorners; GetAdorners returns null when there are none.
                var adorners = layer.GetAdorners(element);
                if (adorners == null)
                    return;
                foreach (var item in adorners)
                {
                    layer.Remove(item);
                }
            }
        }
    }
}
