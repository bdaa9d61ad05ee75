/*
 * Attached property that adds an OverlayAdorner to an element when set to true and removes the
 * element's adorners when set to false.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Transition
{
    using System.Windows;
    using System.Windows.Documents;

    using SelneTro.StoryTimelinePT.Controls.Resizeable;

    public class Overlayout
    {
        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.RegisterAttached(
                "IsShow", typeof(bool), typeof(Overlayout), new PropertyMetadata(false, IsShowChanged));

        public static bool GetIsShow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsShowProperty);
        }

        public static void SetIsShow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShowProperty, value);
        }

        /// <summary>
        /// Runs on each change of IsShow; targets that are not UIElements are ignored.
        /// </summary>
        private static void IsShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null)
            {
                return;
            }

            if (e.OldValue == e.NewValue)
            {
                return;
            }

            // With no adorner layer above the element, the change is ignored.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (adornerLayer == null)
            {
                return;
            }

            OverlayAdorner overlayAdorner;
            if ((bool)e.NewValue)
            {
                // The adorner's constructor needs the element to sit inside a transition item
                // template.
                overlayAdorner = new OverlayAdorner(element);
                adornerLayer.Add(overlayAdorner);
            }
            else
            {
                // Every adorner on the element is removed, not just OverlayAdorner instances;
                // GetAdorners returns null when there are none.
                Adorner[] adorners = adornerLayer.GetAdorners(element);

                if (adorners == null)
                {
                    return;
                }

                foreach (Adorner adorner in adorners)
                {
                    adornerLayer.Remove(adorner);
                }
            }
        }
    }
}
