/*
 * A Viewbox that stretches an inner Canvas of shapes to fill its own area without keeping the
 * aspect ratio. SetSize gives the canvas its extent through margins, and each Create method adds
 * one shape in canvas coordinates, using half the pen value as stroke thickness.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    class SvgViewbox : Viewbox
    {
        Canvas canvas;
        public SvgViewbox()
        {
            this.Stretch = Stretch.Fill;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            canvas = new Canvas();
            this.Child = canvas;
        }

        /// <summary>
        /// A Canvas measures as zero size, so the margin is the extent the Viewbox scales from:
        /// left 0, top 0, right 100 and bottom 50 give a 100 by 50 area.
        /// </summary>
        internal void SetSize(double left, double top, double right, double bottom)
        {
            canvas.Margin = new Thickness(left, top, right, bottom);
        }

        /// <summary>
        /// The radius value becomes both width and height, so 10 gives a 10 by 10 circle whose
        /// top-left corner sits at left, top.
        /// </summary>
        internal void CreateEllipse(double left, double top, double radius, double pen, Brush strokeBrush, Brush fillBrush)
        {
            var childElement = new Ellipse();
            Canvas.SetLeft(childElement, left);
            Canvas.SetTop(childElement, top);

            childElement.Width = radius;
            childElement.Height = radius;

            childElement.StrokeThickness = pen / 2.0;
            childElement.Stroke = strokeBrush;
            childElement.Fill = fillBrush;

            canvas.Children.Add(childElement);
        }

        /// <summary>
        /// Geometry.Parse reads path markup and throws FormatException on text it cannot parse. The
        /// path gets no Canvas.Left/Top, so its position comes only from the coordinates in the
        /// data.
        /// </summary>
        internal void CreatePath(string data, double pen, Brush strokeBrush, Brush fillBrush)
        {
            var childElement = new System.Windows.Shapes.Path();

            childElement.Fill = fillBrush;
            childElement.Data = Geometry.Parse(data);
            childElement.StrokeThickness = pen / 2.0;
            childElement.Stroke = strokeBrush;

            canvas.Children.Add(childElement);
        }

        internal void CreateRectangle(double left, double top, double width, double height, double pen, Brush strokeBrush, Brush fillBrush)
        {
            var rect = new Rectangle();
            Canvas.SetLeft(rect, left);
            Canvas.SetTop(rect, top);
            rect.Width = width;
            rect.Height = height;
            rect.StrokeThickness = pen / 2.0;
            rect.Stroke = strokeBrush;
            rect.Fill = fillBrush;

            canvas.Children.Add(rect);
        }
    }
}
