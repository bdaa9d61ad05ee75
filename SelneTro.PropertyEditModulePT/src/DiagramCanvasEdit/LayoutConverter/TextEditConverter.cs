/*
 * Converts text element positions between the displayed canvas and the 800 by 450 basic space.
 * Position is stored as the element's top-left corner, as a percentage of the basic area. Both
 * directions go through the element's center, so the center stays fixed while the size is rescaled
 * by the canvas scale.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter
{
    using System.Windows;

    /// <summary>
    /// The text edit converter.
    /// </summary>
    internal class TextEditConverter : MetaEditConverterBase
    {
        /// <summary>
        ///  The converter to offset percent.
        /// </summary>
        /// <param name="canvasSize">The canvas size.</param>
        /// <param name="metaSize">The meta size.</param>
        /// <param name="locationPoint">The location point.</param>
        /// <returns>The <see cref="Point"/>.</returns>
        public override Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            //预览区中文本的中心点的位置百分比 AB
            double centerX = locationPoint.X + (metaSize.Width / 2);
            double centerY = locationPoint.Y + (metaSize.Height / 2);
            double centerScaleX = centerX / canvasSize.Width;
            double centerScaleY = centerY / canvasSize.Height;

            //在基准预览区中转换后中心坐标
            double centerBasicX = centerScaleX * BasicWidth;
            double centerBasicY = centerScaleY * BasicHeight;

            //在基准预览区中转换后的对应的LeftTop
            Point scalePoint = this.GetScalePoint(canvasSize);
            double leftTopBasicX = centerBasicX - ((metaSize.Width / scalePoint.X) / 2);
            double leftTopBasicY = centerBasicY - ((metaSize.Height / scalePoint.Y) / 2);

            // Example: canvas 1600 by 900, element 200 by 100 at (100, 50). The center is (200,
            // 100) and the basic center (100, 50). The basic size is 100 by 50, so the basic
            // top-left is (50, 25), giving (6.25, 5.5556).
            double percentX = this.ConverterRound(leftTopBasicX / BasicWidth * 100);
            double percentY = this.ConverterRound(leftTopBasicY / BasicHeight * 100);
            return new Point(percentX, percentY);
        }

        /// <summary>
        /// Expects metaSize in basic units, since half of it is added unscaled to the basic
        /// top-left. With (6.25, 5.5556), basic size 100 by 50 and canvas 1600 by 900, it returns
        /// about (100, 50, 200, 100), the inverse of the example above.
        /// </summary>
        public override Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint)
        {
            //缩放量
            Point scalePoint = this.GetScalePoint(canvasSize);
            //预览区中文本的LeftTop坐标
            double locationX = BasicWidth * offsetPercentPoint.X / 100;
            double locationY = BasicHeight * offsetPercentPoint.Y / 100;

            //预览区中文本的中心坐标
            double centerBasicX = locationX + (metaSize.Width / 2);
            double centerBasicY = locationY + (metaSize.Height / 2);
            double centerPercentX = centerBasicX / BasicWidth;
            double centerPercentY = centerBasicY / BasicHeight;
            double centerDisplayX = centerPercentX * canvasSize.Width;
            double centerDisplayY = centerPercentY * canvasSize.Height;

            //计算文本缩放后都宽高
            double realWidth = metaSize.Width * scalePoint.X;
            double realHeight = metaSize.Height * scalePoint.Y;

            //计算缩放后显示区域的的坐标点
            double displayX = centerDisplayX - (realWidth / 2);
            double displayY = centerDisplayY - (realHeight / 2);
            return new Rect(displayX, displayY, realWidth, realHeight);
        }

        /// <summary>
        /// Snaps the percentages to whole basic pixels using Math.Round's default banker's
        /// rounding. For example, left 6.3 gives 50.4 px, rounds to 50 and comes back as 6.25;
        /// values at exactly .5 go to the even pixel.
        /// </summary>
        public void ConvertToLocationPercent(ref double leftPercent, ref double topPercent)
        {
            double locationX = BasicWidth * (leftPercent / 100);
            double locationY = BasicHeight * (topPercent / 100);
            locationX = System.Math.Round(locationX);
            locationY = System.Math.Round(locationY);
            leftPercent = locationX / BasicWidth * 100;
            topPercent = locationY / BasicHeight * 100;
        }
    }
}
