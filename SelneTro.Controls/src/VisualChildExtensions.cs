using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.Controls
{
    /// <summary>
    /// Finds elements below an element in the visual tree.
    /// </summary>
    public static class VisualChildExtensions
    {
        /// <summary>
        /// The element of type <typeparamref name="T"/> at position <paramref name="index"/> among those below
        /// <paramref name="parent"/> (depth first), or null.
        /// </summary>
        public static T GetChild<T>(this DependencyObject parent, int index) where T : DependencyObject
        {
            return Descendants(parent).OfType<T>().Skip(index).FirstOrDefault();
        }

        private static System.Collections.Generic.IEnumerable<DependencyObject> Descendants(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
