using System.Windows;
using System.Windows.Media;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Walks the WPF visual tree.
    /// </summary>
    public static class VisualTreeUtils
    {
        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/>, or null.
        /// </summary>
        public static T GetParent<T>(DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
