namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter
{
    using System.Windows;

    /// <summary>
    /// The element edit converter.
    /// </summary>
    internal class ElementEditConverter : MetaEditConverterBase
    {
        /// <summary>
        /// The converter to offset percent.
        /// </summary>
        /// <param name="canvasSize">The canvas size.</param>
        /// <param name="metaSize">The meta size.</param>
        /// <param name="locationPoint">The location point.</param>
        /// <returns>The <see cref="Point"/>.</returns>
        public override Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            Point middlePoint = new Point(locationPoint.X + (metaSize.Width / 2.0), locationPoint.Y + (metaSize.Height / 2.0));
            double transformX = middlePoint.X - (canvasSize.Width / 2.0);
            double transformY = middlePoint.Y - (canvasSize.Height / 2.0);
            // The offset is the clip centre minus the canvas centre, as a fraction of the canvas,
            // rounded to 4 places. For example, on an 800 by 450 canvas, a 200 by 100 clip at
            // (400, 175) has its centre at (500, 225), which gives (0.125, 0).
            double percentX = this.ConverterRound(transformX / canvasSize.Width);
            double percentY = this.ConverterRound(transformY / canvasSize.Height);
            return new Point(percentX, percentY);
        }

        /// <summary>
        /// The converter to display.
        /// </summary>
        /// <param name="canvasSize">The canvas size.</param>
        /// <param name="metaSize">The meta size.</param>
        /// <param name="offsetPercentPoint">The offset percent point.</param>
        /// <returns>The <see cref="Rect"/>.</returns>
        public override Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint)
        {
            //计算缩放后元素宽高
            Point scalePoint = this.GetScalePoint(canvasSize);
            double displayWidth = metaSize.Width * scalePoint.X;
            double displayHeight = metaSize.Height * scalePoint.Y;

            //坐标处理
            double locationOffsetX = offsetPercentPoint.X * canvasSize.Width;
            double locationOffsetY = offsetPercentPoint.Y * canvasSize.Height;
            // This is the inverse of ConverterToOffsetPercent. The box is centred, then shifted by
            // the fraction times the canvas size.
            double locationX = (canvasSize.Width - displayWidth) / 2 + locationOffsetX;
            double locationY = (canvasSize.Height - displayHeight) / 2 + locationOffsetY;
            return new Rect(locationX, locationY, displayWidth, displayHeight);
        }
    }
}
