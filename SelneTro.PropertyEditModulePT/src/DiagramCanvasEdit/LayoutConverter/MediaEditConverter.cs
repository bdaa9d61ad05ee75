namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter
{
    using System;
    using System.Windows;

    /// <summary>
    /// The media edit converter.
    /// </summary>
    internal class MediaEditConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaEditConverter"/> class.
        /// </summary>
        public MediaEditConverter()
        {
        }


        /// <summary>
        /// The calc basic width and height.
        /// </summary>
        /// <param name="viewSize">The view size.</param>
        /// <param name="materialSize">The material size.</param>
        /// <param name="elementSize">The element size.</param>
        public void CalcBasicWidthHeight(Size viewSize, Size materialSize, out Size elementSize)
        {
            //得到显示控件的长宽基数
            double scaleViewWidth = viewSize.Width / materialSize.Width;
            double scaleViewHeight = viewSize.Height / materialSize.Height;
            double width, height;
            //这一步为了保证图片显示完整(计算理论最大值)
            if (materialSize.Width < materialSize.Height)
            {
                //需要保证元素长边是准确的 所以宽和高取值需要区分
                //因为纵向比较特殊,因此选择长宽比小的用于计算可以满足扩展距离的需求
                width = (int)Math.Round(materialSize.Width * scaleViewHeight, 0, MidpointRounding.ToEven);
                height = (int)Math.Round(materialSize.Height * scaleViewHeight, 0, MidpointRounding.ToEven);
            }
            else
            {
                width = (int)Math.Round(materialSize.Width * scaleViewWidth, 0, MidpointRounding.ToEven);
                height = (int)Math.Round(materialSize.Height * scaleViewWidth, 0, MidpointRounding.ToEven);
            }

            elementSize = new Size(width, height);
        }

        /// <summary>
        /// The converter to offset percent.
        /// </summary>
        /// <param name="canvasSize">The canvas size.</param>
        /// <param name="metaSize">The meta size.</param>
        /// <param name="locationPoint">The location point.</param>
        /// <returns>The <see cref="Point"/>.</returns>
        public Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            Point middlePoint = new Point(locationPoint.X + (metaSize.Width / 2.0), locationPoint.Y + (metaSize.Height / 2.0));
            double transformX = middlePoint.X - (canvasSize.Width / 2.0);
            double transformY = middlePoint.Y - (canvasSize.Height / 2.0);
            double percentX = this.ConverterRound(transformX / canvasSize.Width);
            double percentY = this.ConverterRound(transformY / canvasSize.Height);
            return new Point(percentX, percentY);
        }

        /// <summary>
        /// The calc render margin.
        /// </summary>
        /// <param name="viewSize">The view size.</param>
        /// <param name="scalePoint">The scale point.</param>
        /// <param name="basicLeftTop">The basic left top.</param>
        /// <param name="leftTop">The left top.</param>
        public Point CalcRenderMargin(Size viewSize, Point scalePoint, Point basicLeftTop, Point leftTop)
        {
            // The base top-left is taken as a fraction of the view, and the margin is what remains
            // after scaling that fraction by the new size. The result is also expressed as a
            // fraction of the view, rounded to 4 places.
            double basicLeftTopPercentX = basicLeftTop.X / viewSize.Width;
            double basicLeftTopPercentY = basicLeftTop.Y / viewSize.Height;
            double scaleX = scalePoint.X;
            double scaleY = scalePoint.Y;
            double newWidth = scaleX * viewSize.Width;
            double newHeight = scaleY * viewSize.Height;
            double marginLeft = leftTop.X - (basicLeftTopPercentX * newWidth);
            double marginTop = leftTop.Y - (basicLeftTopPercentY * newHeight);
            double percentMarginLeft = marginLeft;
            double percentMarginTop = marginTop;
            double percentX = this.ConverterRound(percentMarginLeft / viewSize.Width);
            double percentY = this.ConverterRound(percentMarginTop / viewSize.Height);
            return new Point(percentX, percentY);
        }

        /// <summary>
        /// The calc scale width Height.
        /// </summary>
        /// <param name="elementSize">The element size.</param>
        /// <param name="elementBasicSize">The element basic size.</param>
        public Point CalcScaleXY(Size elementSize, Size elementBasicSize)
        {
            // Scale is the current size divided by the base size, so 1.0 means base size. A zero
            // base size gives infinity or NaN.
            double scaleWidth = elementSize.Width / elementBasicSize.Width;
            double scaleHeight = elementSize.Height / elementBasicSize.Height;
            scaleWidth = this.ConverterRound(scaleWidth);
            scaleHeight = this.ConverterRound(scaleHeight);
            return new Point(scaleWidth, scaleHeight);
        }

        /// <summary>
        /// The converter to display.
        /// </summary>
        /// <param name="viewSize">The view size.</param>
        /// <param name="elementSize">The element size.</param>
        /// <param name="offsetPercentPoint">The offset percent point.</param>
        /// <param name="scalePoint">The scale point.</param>
        /// <returns>The <see cref="Rect"/>.</returns>
        public Rect ConverterToDisplay(Size viewSize, Size elementSize, Point offsetPercentPoint, Point scalePoint)
        {
            double scaleWidth = elementSize.Width * scalePoint.X;
            double scaleHeight = elementSize.Height * scalePoint.Y;
            double x = offsetPercentPoint.X * viewSize.Width;
            double y = offsetPercentPoint.Y * viewSize.Height;
            // The scaled box is centred in the view, then shifted by the offset fraction times the
            // view size.
            double locationX = ((viewSize.Width - scaleWidth) / 2) + x;
            double locationY = ((viewSize.Height - scaleHeight) / 2) + y;
            return new Rect(locationX, locationY, scaleWidth, scaleHeight);
        }

        private double ConverterRound(double value)
        {
            // Four decimal places keep stored fractions stable across round trips. AwayFromZero
            // turns 0.12345 into 0.1235.
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }
    }
}
