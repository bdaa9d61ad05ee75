using System.Windows;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Helper;

public class FindParent
{
    /// <summary>
    /// Walks up the visual tree recursively. It returns the nearest ancestor of type T, excluding
    /// the child itself, or null at the root.
    /// </summary>
    public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        // get parent item
        DependencyObject parentObject = VisualTreeHelper.GetParent(child);

        // we've reached the end of the tree
        if (parentObject == null) return null;

        // check if the parent matches the type we're looking for
        if (parentObject is T parent)
        {
            return parent;
        }
        return FindVisualParent<T>(parentObject);
    }
}
