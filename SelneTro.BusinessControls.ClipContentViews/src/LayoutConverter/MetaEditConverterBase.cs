/*
 * Abstract base for edit converters that work in a fixed 800x450 base coordinate space. Subclasses
 * supply the two abstract conversions between a pixel position and a stored offset. The base
 * provides a uniform scale factor of canvas width over 800, a reverse mapping from on-canvas size
 * to base-space size, and rounding to four decimals.
 */
using System;

using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.LayoutConverter
{
    internal abstract class MetaEditConverterBase : IMetaEditConverter
    {
        //基础宽度和高度
        protected const double BasicWidth = 800;
        /// <summary>
        /// Together the two constants form the 16:9 base space. Scaling is derived only from
        /// BasicWidth (see GetScalePoint).
        /// </summary>
        protected const double BasicHeight = 450;

        /// <summary>
        /// 保持和 public Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint) 中方法一致
        /// metaSize 为UIEelement的的尺寸
        /// locationPoint 为左上角坐标，返回百分比坐标
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="locationPoint"></param>
        /// <returns></returns>
        public abstract Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint);
      
        /// <summary>
        /// 返回UIEelement 应该显示的 大小和位置
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="offsetPercentPoint"></param>
        /// <returns></returns>
        public abstract Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint);

        /// <summary>
        /// 获取基础大小（固定矩形800*450）
        /// </summary>
        /// <returns></returns>
        public Size GetBasicSize()
        {
            // Ignores any canvas and always returns 800x450.
            return new Size(BasicWidth, BasicHeight);
        }

        /// <summary>
        /// 获取缩放坐标
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <returns></returns>
        public Point GetScalePoint(Size canvasSize)
        {
            // Both components equal canvas width / 800, e.g. (2,2) for a 1600x900 canvas. A canvas
            // of another aspect ratio is still scaled uniformly by its width.
            var stretchW = canvasSize.Width / BasicWidth;

            return new Point(stretchW, stretchW);
        }

        /// <summary>
        /// 获取转化后的基础坐标
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="srcMetaSize"></param>
        /// <returns></returns>
        public Point ConverterToBasicPoint(Size canvasSize, Size metaSize, Size srcMetaSize)
        {
            //获取基础坐标
            var basicSize = GetBasicSize(canvasSize, metaSize);

            // The returned Point holds per-axis ratios, not a position. For example, canvas width
            // 1600 and metaSize 400x200 give base 200x100, and with srcMetaSize 100x50 the result
            // is (2,2).
            var nX = basicSize.Width / srcMetaSize.Width;
            var nY = basicSize.Height / srcMetaSize.Height;

            return new Point(ConverterRound(nX), ConverterRound(nY));
        }

        public Size ConverterToBasicSize(Size canvasSize, Size metaSize)
        {
            //获取基础坐标
            var basicSize = GetBasicSize(canvasSize, metaSize);

            // Returns the base-space size of metaSize, rounded to four decimals per side.
            return ConverterRound(basicSize);
        }
        
        protected double ConverterRound(double value)
        {
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Applies the four-decimal rounding to each dimension.
        /// </summary>
        protected Size ConverterRound(Size size)
        {
            var w = ConverterRound(size.Width);
            var h = ConverterRound(size.Height);

            return new Size(w, h);
        }

        protected Point ConverterRound(Point point)
        {
            var x = ConverterRound(point.X);
            var y = ConverterRound(point.Y);

            return new Point(x, y);
        }

        protected Size GetBasicSize(Size canvasSize, Size metaSize)
        {
            var scalePoint = GetScalePoint(canvasSize);

            // Dividing by the scale undoes the multiplication used when displaying. A canvas width
            // of 0 makes the scale 0 and the results infinite or NaN.
            var basicW = metaSize.Width / scalePoint.X;
            var basicH = metaSize.Height / scalePoint.Y;

            return new Size(basicW, basicH);
        }
    }
}
