using System.Windows;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.Common
{
    public class ClipBorder : System.Windows.Controls.Border
    {
        /// <summary>
        /// The clip is rounded to follow CornerRadius, so child content does not draw past the
        /// corners; the base clip is used when the helper returns null.
        /// </summary>
        protected override Geometry GetLayoutClip(System.Windows.Size layoutSlotSize)
        {
            // adjust by border thickness so border lines are not clipped
            return GeometryHelper.GetRoundRectangle(new Rect(this.RenderSize), this.BorderThickness, this.CornerRadius) ?? base.GetLayoutClip(layoutSlotSize);
        }
    }
}
