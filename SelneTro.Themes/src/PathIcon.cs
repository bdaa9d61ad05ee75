using System.Windows;

namespace SelneTro.Themes
{
    /// <summary>
    /// An icon of the theme's buttons; click handlers tell it apart by its type.
    /// </summary>
    public class PathIcon : FrameworkElement
    {
    }
}
