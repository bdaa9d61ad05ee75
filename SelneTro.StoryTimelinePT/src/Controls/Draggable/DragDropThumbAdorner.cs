/*
 * Draws a half-transparent copy of the adorned element with a light-blue rounded outline, moved by
 * the distance from StartPoint to EndPoint, so a dragged item shows where it would land. Nothing
 * is drawn until both points are set.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.Draggable
{
    /// <summary>
    /// 拖动轨道时的提示框
    /// </summary>
    public class DragDropThumbAdorner : Adorner
    {
        public DragDropThumbAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public Point? StartPoint { get; set; }

        public Point? EndPoint { get; set; }

        /// <summary>
        /// 当前刻度数
        /// </summary>
        public int? CurrentFrameIndex { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (StartPoint == null) return;
            if (EndPoint == null) return;

            drawingContext.PushOpacity(0.5);
            // The offset is EndPoint minus StartPoint. For example, start (10,5) and end (40,5)
            // place the copy 30 units to the right of the element, at the element's own size.
            var deltaSize = new Point
            {
                X = EndPoint.Value.X - StartPoint.Value.X,
                Y = EndPoint.Value.Y - StartPoint.Value.Y
            };
            drawingContext.DrawRoundedRectangle(
                new VisualBrush(AdornedElement),
                new Pen(Brushes.LightBlue, 2),
                new Rect(deltaSize, AdornedElement.RenderSize),
                5, 5);
        }
    }
}
