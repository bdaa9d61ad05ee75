using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    public class SvgViewbox : Viewbox
    {
        Canvas canvas;

        public SvgViewbox()
        {
            // Fill stretches each axis on its own, so the drawing fills the box without keeping
            // its aspect ratio.
            this.Stretch = Stretch.Fill;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;

            // Shapes are added to this canvas in canvas coordinates, and the Viewbox scales the
            // canvas as a whole.
            canvas = new Canvas();
            this.Child = canvas;
        }


        internal void SetSize(double left, double top, double right, double bottom)
        {
            // The margin is part of the canvas's desired size, so it pads or shifts the content
            // inside the region that gets scaled.
            canvas.Margin = new Thickness(left, top, right, bottom);
        }


        internal void CreateEllipse(double left, double top, double radius, double pen, Brush strokeBrush, Brush fillBrush)
        {
            Ellipse ellipse = new Ellipse();
            Canvas.SetLeft(ellipse, left);
            Canvas.SetTop(ellipse, top);
            // The value named radius is used as the full width and height, so it is the drawn
            // diameter.
            ellipse.Width = radius;
            ellipse.Height = radius;
            // The stroke is half the pen value: a pen of 4 draws a 2-unit stroke. The same halving
            // is used for paths and rectangles.
            ellipse.StrokeThickness = pen / 2;
            ellipse.Stroke = strokeBrush;
            ellipse.Fill = fillBrush;
            canvas.Children.Add(ellipse);
        }

        internal void CreatePath(string data, double pen, Brush strokeBrush, Brush fillBrush)
        {
            Path path = new Path();
            path.Fill = fillBrush;
            // data uses the WPF path markup syntax and positions the shape on its own; a string
            // that cannot be parsed throws.
            path.Data = Geometry.Parse(data);
            path.StrokeThickness = pen / 2;
            path.Stroke = strokeBrush;
            canvas.Children.Add(path);
        }


        internal void CreateRectangle(double left, double top, double width, double height, double pen, Brush strokeBrush, Brush fillBrush)
        {
            Rectangle rectangle = new Rectangle();
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            rectangle.Width = width;
            rectangle.Height = height;
            rectangle.StrokeThickness = pen / 2;
            rectangle.Stroke = strokeBrush;
            rectangle.Fill = fillBrush;
            canvas.Children.Add(rectangle);
        }
    }
}
