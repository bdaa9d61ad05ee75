/*
 * Builds a closed, fillable rounded-rectangle outline with its own radius for each corner. Each
 * corner gets a box anchored at that corner of baseRect, sized by the radius less half the
 * adjoining border thickness. Where neighbouring boxes would overlap, that side is split between
 * them in proportion to their sizes. The outline then runs clockwise from the top-left corner,
 * with one arc per box joined by straight edges.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.Common
{
    public class GeometryHelper
    {
        public static Geometry GetRoundRectangle(Rect baseRect, Thickness thickness, CornerRadius cornerRadius)
        {
            // Negative and tiny radii become zero.
            if (cornerRadius.TopLeft < Double.Epsilon) { cornerRadius.TopLeft = 0.0; }
            if (cornerRadius.TopRight < Double.Epsilon) { cornerRadius.TopRight = 0.0; }
            if (cornerRadius.BottomLeft < Double.Epsilon) { cornerRadius.BottomLeft = 0.0; }
            if (cornerRadius.BottomRight < Double.Epsilon) { cornerRadius.BottomRight = 0.0; }

            // Half the border thickness on each side, with negatives set to zero; it shrinks each
            // corner box.
            double adjustment_L = thickness.Left * 0.5;
            if (adjustment_L < Double.Epsilon) { adjustment_L = 0.0; }
            double adjustment_T = thickness.Top * 0.5;
            if (adjustment_T < Double.Epsilon) { adjustment_T = 0.0; }
            double adjustment_R = thickness.Right * 0.5;
            if (adjustment_R < Double.Epsilon) { adjustment_R = 0.0; }
            double adjustment_B = thickness.Bottom * 0.5;
            if (adjustment_B < Double.Epsilon) { adjustment_B = 0.0; }

            // A zero-size box gives a square corner.
            Rect rectTopLeft = new Rect(
                    baseRect.Location.X,
                    baseRect.Location.Y,
                    Math.Max(0, cornerRadius.TopLeft - adjustment_L),
                    Math.Max(0, cornerRadius.TopLeft - adjustment_T));
            // X is placed so the box's right edge meets baseRect's right edge.
            Rect rectTopRight = new Rect(
                    baseRect.Location.X + baseRect.Width - cornerRadius.TopRight + adjustment_R,
                    baseRect.Location.Y,
                    Math.Max(0, cornerRadius.TopRight - adjustment_R),
                    Math.Max(0, cornerRadius.TopRight - adjustment_T));
            Rect rectBottomRight = new Rect(
                    baseRect.Location.X + baseRect.Width - cornerRadius.BottomRight + adjustment_R,
                    baseRect.Location.Y + baseRect.Height - cornerRadius.BottomRight + adjustment_B,
                    Math.Max(0, cornerRadius.BottomRight - adjustment_R),
                    Math.Max(0, cornerRadius.BottomRight - adjustment_B));
            Rect rectBottomLeft = new Rect(
                    baseRect.Location.X,
                    baseRect.Location.Y + baseRect.Height - cornerRadius.BottomLeft + adjustment_B,
                    Math.Max(0, cornerRadius.BottomLeft - adjustment_L),
                    Math.Max(0, cornerRadius.BottomLeft - adjustment_B));

            // Example: with width 100, top boxes 80 and 60 wide overlap (80 > 40). The left box
            // gets 80 / 140 * 100 ≈ 57.1 and the right box gets the remaining 42.9, starting at
            // 57.1.
            if (rectTopLeft.Right > rectTopRight.Left)
            {
                double baseWidth_T = (rectTopLeft.Width / (rectTopLeft.Width + rectTopRight.Width)) * baseRect.Width;
                rectTopLeft = new Rect(rectTopLeft.Location.X, rectTopLeft.Location.Y, baseWidth_T, rectTopLeft.Height);
                rectTopRight = new Rect(baseRect.Left + baseWidth_T, rectTopRight.Location.Y, Math.Max(0, baseRect.Width - baseWidth_T), rectTopRight.Height);
            }
            // Same proportional split on the right side, by height.
            if (rectTopRight.Bottom > rectBottomRight.Top)
            {
                double baseHeight_R = (rectTopRight.Height / (rectTopRight.Height + rectBottomRight.Height)) * baseRect.Height;
                rectTopRight = new Rect(rectTopRight.Location.X, rectTopRight.Location.Y, rectTopRight.Width, baseHeight_R);
                rectBottomRight = new Rect(rectBottomRight.Location.X, baseRect.Top + baseHeight_R, rectBottomRight.Width, Math.Max(0, baseRect.Height - baseHeight_R));
            }
            // Same split along the bottom, by width.
            if (rectBottomRight.Left < rectBottomLeft.Right)
            {
                double baseWidth_B = (rectBottomLeft.Width / (rectBottomLeft.Width + rectBottomRight.Width)) * baseRect.Width;
                rectBottomLeft = new Rect(rectBottomLeft.Location.X, rectBottomLeft.Location.Y, baseWidth_B, rectBottomLeft.Height);
                rectBottomRight = new Rect(baseRect.Left + baseWidth_B, rectBottomRight.Location.Y, Math.Max(0, baseRect.Width - baseWidth_B), rectBottomRight.Height);
            }
            // Same split on the left side, by height.
            if (rectBottomLeft.Top < rectTopLeft.Bottom)
            {
                double baseHeight_L = (rectTopLeft.Height / (rectTopLeft.Height + rectBottomLeft.Height)) * baseRect.Height;
                rectTopLeft = new Rect(rectTopLeft.Location.X, rectTopLeft.Location.Y, rectTopLeft.Width, baseHeight_L);
                rectBottomLeft = new Rect(rectBottomLeft.Location.X, baseRect.Top + baseHeight_L, rectBottomLeft.Width, Math.Max(0, baseRect.Height - baseHeight_L));
            }

            // The figure starts at the bottom of the top-left arc; the closed flag draws the last
            // edge back up the left side.
            var geometry = new StreamGeometry(); // StreamGeometry: Geometry
            using (StreamGeometryContext ctx = geometry.Open()) // StreamGeometryContext
            {
                ctx.BeginFigure(rectTopLeft.BottomLeft, true, true);
                // Each arc uses its box size as radii and is a small, clockwise, stroked arc.
                ctx.ArcTo(rectTopLeft.TopRight, rectTopLeft.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectTopRight.TopLeft, true, true);
                ctx.ArcTo(rectTopRight.BottomRight, rectTopRight.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectBottomRight.TopRight, true, true);
                ctx.ArcTo(rectBottomRight.BottomLeft, rectBottomRight.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(rectBottomLeft.BottomRight, true, true);
                ctx.ArcTo(rectBottomLeft.TopLeft, rectBottomLeft.Size, 0, false, SweepDirection.Clockwise, true, true);
            }
            return geometry;
        }
    }
}
