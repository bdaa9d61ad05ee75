/*
 * Outlines in gray the horizontal span between StartPoint and EndPoint, at the adorned element's
 * full height, to show how far a resize drag reaches. Nothing is drawn until both points are set.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelneTro.StoryTimelinePT.Controls.Resizeable
{
    /// <summary>
    /// 水平调整拖动时显示拖动范围的提示框
    /// </summary>
    public class HorizontalResizeThumbAdorner : Adorner
    {
        public HorizontalResizeThumbAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public Point? StartPoint { get; set; }

        public Point? EndPoint { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (StartPoint == null) return;
            if (EndPoint == null) return;

            // Min and Abs keep the rectangle valid when dragging left: start 50 and end 20 give a
            // rectangle from 20 with width 30.
            double endX = Math.Min(StartPoint.Value.X, EndPoint.Value.X);
            double endWidth = Math.Abs(EndPoint.Value.X - StartPoint.Value.X);

            drawingContext.DrawRectangle(
                Brushes.Transparent,
                new Pen(Brushes.Gray, 2),
                new Rect(endX, 0, endWidth, this.AdornedElement.RenderSize.Height));
        }
    }
}
