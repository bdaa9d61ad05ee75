using System.Windows;

namespace SelneTro.GuideService.Interfaces
{
    /// <summary>
    /// Shape of a hole the guide overlay leaves open.
    /// </summary>
    public enum MouseRectType
    {
        Rectangle,
        Ellipse,
        /// <summary>The close cross of a guide tip.</summary>
        CroessRectangle
    }

    /// <summary>
    /// An element the guide overlay leaves open (clickable) with the hole's shape.
    /// </summary>
    public class MouseRectInfo
    {
        public FrameworkElement MouseElement { get; set; }

        public MouseRectType RectType { get; set; }
    }
}
