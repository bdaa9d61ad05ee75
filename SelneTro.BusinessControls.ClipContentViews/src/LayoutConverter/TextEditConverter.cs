/*
 * Converts text layers, which store position as the top-left corner in the 800x450 base space,
 * expressed as a percentage from 0 to 100 that can go negative. This differs from
 * ElementEditConverter's center-offset fractions. ConverterToOffsetPercent converts a pixel
 * rectangle to that percentage. ConverterToDisplay converts back, but treats metaSize as a
 * base-space size, whereas ConverterToOffsetPercent receives the on-canvas pixel size.
 */
using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.LayoutConverter
{
    internal class TextEditConverter : MetaEditConverterBase
    {
        /// <summary>
        /// 保持和 public Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint) 中方法一致
        /// metaSize 为UIEelement的的尺寸
        /// locationPoint 为左上角坐标，返回百分比坐标
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="locationPoint"></param>
        /// <returns></returns>
        public override Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            //左上角坐标+大小 得到中心位置
            var centX = locationPoint.X + metaSize.Width / 2;
            var centY = locationPoint.Y + metaSize.Height / 2;

            //占总播放器宽高的比例
            var pW = centX / canvasSize.Width;
            // Example: canvas 1600x900 with a 400x100 element at (200,100) gives center (400,150),
            // pW 0.25 and pH 1/6.
            var pH = centY / canvasSize.Height;

            //坐标转化为基础坐标系（800*450），可能能转成基础坐标系时，会有负数出现
            var basicX = pW * BasicWidth;
            // Continuing the example, basicX is 200 and basicY is 75.
            var basicY = pH * BasicHeight;

            var scalePoint = GetScalePoint(canvasSize);

            var zoomW = metaSize.Width / scalePoint.X;
            // The pixel size is divided by the scale (2 here), giving 200x50 in base space.
            var zoomH = metaSize.Height / scalePoint.Y;
            //基础坐标系得到文字的位置坐标
            var x = basicX - zoomW / 2;
            var y = basicY - zoomH / 2;

            //得到百分比值
            var xPercent = ConverterRound(x / BasicWidth * 100);
            // x = 200 - 100 = 100 and y = 75 - 25 = 50, so the result is (12.5, 11.1111).
            var yPercent = ConverterRound(y / BasicHeight * 100);

            return new Point(xPercent, yPercent);
        }

        /// <summary>
        /// 返回UIEelement 应该显示的 大小和位置
        /// </summary>
        /// <param name="canvasSize">舞台大小</param>
        /// <param name="metaSize">模型大小（传实际矩形大小，传入前内部做处理）</param>
        /// <param name="offsetPercentPoint"></param>
        /// <returns></returns>
        public override Rect ConverterToDisplay(Size canvasSize, Size metaSize, Point offsetPercentPoint)
        {
            var scalePoint = GetScalePoint(canvasSize);

            var basicLeft = BasicWidth * offsetPercentPoint.X / 100;
            // Percent to base position. With (12.5, 11.1111) this gives about (100, 50).
            var basicTop = BasicHeight * offsetPercentPoint.Y / 100;

            var basicCenterX = basicLeft + metaSize.Width / 2;
            // metaSize is added unscaled, so here it must be the base-space size, e.g. 200x50
            // gives center (200,75).
            var basicCenterY = basicTop + metaSize.Height / 2;

            //基础比例得到舞台比例下文字占比
            var pW = basicCenterX / BasicWidth;
            var pH = basicCenterY / BasicHeight;
            //获取占舞台的具体坐标
            var x = pW * canvasSize.Width;
            // The base center is mapped to canvas pixels through its fraction of the base space,
            // e.g. (400,150) on 1600x900.
            var y = pH * canvasSize.Height;

            //UIelement的宽高
            var width = metaSize.Width * scalePoint.X;
            var height = metaSize.Height * scalePoint.Y;

            var left = x - width / 2;
            // Size scaled by 2 becomes 400x100, so the rectangle starts at (200,100), matching the
            // input of the example above.
            var top = y - height / 2;

            return new Rect(left, top, width, height);
        }

    }
}
