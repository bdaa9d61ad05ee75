using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.UICommon.Helper
{
    /// <summary>
    /// Searches below an element in the visual tree.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Every element of type <typeparamref name="T"/> below <paramref name="parent"/>, depth first.
        /// </summary>
        public static IList<T> FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return Descendants(parent).OfType<T>().ToList();
        }

        /// <summary>
        /// The element of type <typeparamref name="T"/> named <paramref name="name"/> below <paramref name="parent"/>, or null.
        /// </summary>
        public static T GetChildrenFindName<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            return Descendants(parent).OfType<T>().FirstOrDefault(t => t.Name == name);
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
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
