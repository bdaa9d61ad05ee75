using System.Windows;
using System.Windows.Controls;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// Position of a text item on its canvas.
    /// </summary>
    internal static class FontCanvasItemExtensions
    {
        #region Methods
        /// <summary>
        /// The item's top-left corner on the canvas (Canvas.Left/Top).
        /// </summary>
        public static Point GetDataPoint(this FontCanvasItem fontItem)
        {
            return new Point(Canvas.GetLeft(fontItem), Canvas.GetTop(fontItem));
        }
        #endregion
    }
}
