/*
 * Shared base for layout converters that map between on-screen canvas sizes and a fixed 800 by 450
 * basic space. Derived classes supply the offset and display conversions. The base supplies the
 * scale, which comes from canvas width alone and is used for both axes. Its rounding helpers round
 * to four decimals, away from zero.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter
{
    using System;
    using System.Windows;

    /// <summary>
    /// 元素转换基类
    /// </summary>
    internal abstract class MetaEditConverterBase : IMetaEditConverter
    {
        protected static readonly double BasicWidth = 800;
        protected static readonly double BasicHeight = 450;

        public abstract Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint);

        public abstract Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint);

        public Size GetBasicSize()
        {
            return new Size(BasicWidth, BasicHeight);
        }

        public Point GetScalePoint(Size canvasSize)
        {
            // Only the width ratio is used, so a 1600 by 1000 canvas gives a scale of 2 on both
            // axes.
            double scale = canvasSize.Width / BasicWidth;
            return new Point(scale, scale);
        }

        /// <summary>
        /// Returns the ratio of the element's basic size to srcMetaSize. With canvas width 1600,
        /// metaSize 400 by 200 becomes basic 200 by 100, and srcMetaSize 100 by 50 then gives (2,
        /// 2).
        /// </summary>
        public Point ConverterToBasicPoint(Size canvasSize, Size metaSize, Size srcMetaSize)
        {
            Size basicSize = this.GetBasicSize(canvasSize, metaSize);
            double scaleX = basicSize.Width / srcMetaSize.Width;
            double scaleY = basicSize.Height / srcMetaSize.Height;
            return new Point(this.ConverterRound(scaleX), this.ConverterRound(scaleY));
        }

        public Size ConverterToBasicSize(Size canvasSize, Size metaSize)
        {
            Size basicSize = this.GetBasicSize(canvasSize, metaSize);
            return this.ConverterRound(basicSize);
        }

        protected double ConverterRound(double value)
        {
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }

        protected Size ConverterRound(Size size)
        {
            double width = this.ConverterRound(size.Width);
            double height = this.ConverterRound(size.Height);
            return new Size(width, height);
        }

        protected Point ConverterRound(Point point)
        {
            double x = this.ConverterRound(point.X);
            double y = this.ConverterRound(point.Y);
            return new Point(x, y);
        }

        /// <summary>
        /// Divides out the canvas scale, so 400 by 200 on a 1600-wide canvas becomes 200 by 100. No
        /// rounding happens here; ConverterToBasicPoint and ConverterToBasicSize round afterwards.
        /// </summary>
        protected Size GetBasicSize(Size canvasSize, Size metaSize)
        {
            Point scalePoint = this.GetScalePoint(canvasSize);
            double width = metaSize.Width / scalePoint.X;
            double height = metaSize.Height / scalePoint.Y;
            return new Size(width, height);
        }
    }
}
