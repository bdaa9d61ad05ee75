using SelneTro.GuideService.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.GuideService.Controls
{
    /// <summary>
    /// Guide overlay: dims everything except its MouseElements, which stay visible and clickable.
    /// The tip content (arrows, texts, close button) is the control's content.
    /// </summary>
    public class GuideInfo : ContentControl
    {
        /// <summary>Brush of the dimmed area.</summary>
        private static readonly Brush MaskBrush = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));

        public GuideInfo()
        {
            IsVisibleChanged += (s, e) => InvalidateVisual();
        }

        /// <summary>Elements left open in the overlay.</summary>
        public List<MouseRectInfo> MouseElements { get; } = new List<MouseRectInfo>();

        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry mask = new RectangleGeometry(new Rect(RenderSize));
            foreach (var info in MouseElements.Where(t => t.MouseElement != null && t.MouseElement.IsVisible && IsAncestorOf(t.MouseElement)))
            {
                var element = info.MouseElement;
                var bounds = element.TransformToAncestor(this).TransformBounds(new Rect(element.RenderSize));
                Geometry hole = info.RectType == MouseRectType.Ellipse
                    ? new EllipseGeometry(bounds)
                    : (Geometry)new RectangleGeometry(bounds);
                mask = Geometry.Combine(mask, hole, GeometryCombineMode.Exclude, null);
            }
            drawingContext.DrawGeometry(MaskBrush, null, mask);
        }
    }
}
