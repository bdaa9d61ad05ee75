/*
 * Maps between an element's top-left pixel position on a canvas and a center offset stored as a
 * fraction of the canvas size. ConverterToOffsetPercent measures how far the element's center lies
 * from the canvas center. ConverterToDisplay reverses this: it scales the element by canvas width
 * over 800 and centres it plus that offset.
 */
using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.LayoutConverter
{
    internal class ElementEditConverter : MetaEditConverterBase
    {
        /// <summary>
        /// 保持和 public override Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint) 中方法一致
        /// metaSize 为UIEelement的的尺寸
        /// locationPoint 为左上角坐标，返回百分比坐标
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="locationPoint"></param>
        /// <returns></returns>
        public override Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            // Center is the top-left corner plus half the element size.
            Point centPoint = new Point(locationPoint.X + metaSize.Width / 2,
                               locationPoint.Y + metaSize.Height / 2);

            var x = centPoint.X - canvasSize.Width / 2;
            var y = centPoint.Y - canvasSize.Height / 2;

            // Offsets are fractions rounded to four decimals. For example, on an 800x450 canvas a
            // 100x50 element at (400,200) has its center at (450,225), so x is 50 and xPercent is
            // 0.0625.
            var xPercent = ConverterRound(x / canvasSize.Width);
            var yPercent = ConverterRound(y / canvasSize.Height);

            return new Point(xPercent, yPercent);
        }

        /// <summary>
        /// 返回UIEelement 应该显示的 大小和位置
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="offsetPercentPoint"></param>
        /// <returns></returns>
        public override Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint)
        {
            // Both axes use canvas width / 800, so the element keeps its aspect ratio on any
            // canvas shape.
            var scalePoint = GetScalePoint(canvasSize);

            var nWidth = metaSize.Width * scalePoint.X;
            var nHeight = metaSize.Height * scalePoint.Y;

            var offsetX = offsetPercentPoint.X * canvasSize.Width;
            var offsetY = offsetPercentPoint.Y * canvasSize.Height;

            // Left is the centring gap plus the offset. With canvas width 800, scale 1, width 100
            // and xPercent 0.0625, this gives 350 + 50 = 400, recovering the example above.
            var left = (canvasSize.Width - nWidth) / 2 + offsetX;
            var top = (canvasSize.Height - nHeight) / 2 + offsetY;

            return new Rect(left, top, nWidth, nHeight);
        }
    }
}
