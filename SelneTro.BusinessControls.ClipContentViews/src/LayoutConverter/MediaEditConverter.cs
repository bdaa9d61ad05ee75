/*
 * Layout arithmetic for picture and video layers. CalcBasicWidthHeight fits the material into the
 * view to give the element's base size, and CalcScaleXY expresses a later size relative to that
 * base. ConverterToOffsetPercent and ConverterToDisplay convert in opposite directions between a
 * pixel rectangle and a center offset given as a fraction of the view. CalcRenderMargin derives
 * the render engine's margin. Results are rounded to four decimals by the class's own
 * ConverterRound.
 */
using System;
using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.LayoutConverter
{
    /// <summary>
    /// 媒体编辑转化为类（图片视频图层参数，数据都一样，走同一个converter）
    /// </summary>
    internal class MediaEditConverter
    {
        /// <summary>
        /// 计算播放器初始显示大小
        /// </summary>
        /// <param name="viewSize"></param>
        /// <param name="materialSize"></param>
        /// <param name="elementSize"></param>
        public void CalcBasicWidthHeight(Size viewSize, Size materialSize, out Size elementSize)
        {
            // Each stretch factor is the view length divided by the material length. A zero
            // material size gives an infinite factor.
            var stretchW = viewSize.Width / materialSize.Width;
            var stretchH = viewSize.Height / materialSize.Height;
  
            double width = 0;
            double height = 0;
            //竖屏时，高度预览区域一致，宽度拉伸
            if (materialSize.Width < materialSize.Height)
            {
                // Rounding uses banker's rounding, so 252.5 becomes 252. The int cast only drops
                // the already-zero fraction.
                width = (int)Math.Round(materialSize.Width * stretchH, 0, MidpointRounding.ToEven);
                height = (int)Math.Round(materialSize.Height * stretchH, 0, MidpointRounding.ToEven);
            }
            //横屏时，宽度保持预览区域一致，高度拉伸（其实只需要拉伸一个即可，不区分横竖屏的话）
            else
            {
                width = (int)Math.Round(materialSize.Width * stretchW, 0, MidpointRounding.ToEven);
                height = (int)Math.Round(materialSize.Height * stretchW, 0, MidpointRounding.ToEven);
            }

            elementSize = new Size(width, height);
        }

        /// <summary>
        /// 转化为偏移百分比（保持和 public Rect ConverterToDisplay(Size viewSize, Size elementSize, Point offsetPercentPoint, Point scalePoint) 中方法一致）
        /// </summary>
        /// <param name="canvasSize"></param>
        /// <param name="metaSize"></param>
        /// <param name="locationPoint"></param>
        /// <returns></returns>
        public Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint)
        {
            var center = new Point(locationPoint.X + metaSize.Width / 2,
                               locationPoint.Y + metaSize.Height / 2);

            // Measures the center's distance from the view center, then divides by the view size.
            // This is the same rule used in ElementEditConverter.
            var x = center.X - canvasSize.Width / 2;
            var y = center.Y - canvasSize.Height / 2;

            var xPercent = ConverterRound(x / canvasSize.Width);
            var yPercent = ConverterRound(y / canvasSize.Height);

            return new Point(xPercent, yPercent);
        }

        /// <summary>
        /// 计算呈现引擎参数中的margin值
        /// </summary>
        /// <returns></returns>
        public Point CalcRenderMargin(Size viewSize, Point scalePoint, Point basicLeftTop, Point leftTop)
        {
            //引擎坐标系描述的左上坐标
            var left = basicLeftTop.X / viewSize.Width;
            // basicLeftTop is expressed as a fraction of the view size.
            var top = basicLeftTop.Y / viewSize.Height;

            var bScaleX = scalePoint.X;
            var bScaleY = scalePoint.Y;
            //放大后的宽高
            var w = bScaleX * viewSize.Width;
            var h = bScaleY * viewSize.Height;

            // The margin is the actual top-left minus the scaled base position. For example, view
            // 800 wide, basicLeftTop.X 100, scale 2 and leftTop.X 50 give left 0.125, w 1600,
            // marginX -150 and xPercent -0.1875.
            var marginX = leftTop.X - left * w;
            var marginY = leftTop.Y - top * h;

            var xPercent = ConverterRound(marginX / viewSize.Width);
            var yPercent = ConverterRound(marginY / viewSize.Height);

            return new Point(xPercent, yPercent);
        }

        /// <summary>
        /// 计算呈现引擎ScaleXY
        /// </summary>
        /// <returns></returns>
        public Point CalcScaleXY(Size elementSize, Size elementBasicSize)
        {
            // Scale is current size over base size, e.g. 506 / 253 gives 2. A zero base size gives
            // infinity or NaN.
            var scaleX = elementSize.Width / elementBasicSize.Width;
            var scaleY = elementSize.Height / elementBasicSize.Height;

            return new Point(ConverterRound(scaleX), ConverterRound(scaleY));
        }

        /// <summary>
        /// 保持和 public Point ConverterToOffsetPercent(Size canvasSize, Size metaSize, Point locationPoint) 中方法一致
        /// </summary>
        /// <param name="viewSize"></param>
        /// <param name="elementSize"></param>
        /// <param name="offsetPercentPoint"></param>
        /// <param name="scalePoint"></param>
        /// <returns></returns>
        public Rect ConverterToDisplay(Size viewSize, Size elementSize,  Point offsetPercentPoint, Point scalePoint)
        {
            // scalePoint multiplies the element size, and the rectangle is centred in the view
            // then shifted by the offset fraction times the view size.
            var nWidth = elementSize.Width * scalePoint.X;
            var nHeight = elementSize.Height * scalePoint.Y;

            var offsetX = offsetPercentPoint.X * viewSize.Width;
            var offsetY = offsetPercentPoint.Y * viewSize.Height;

            var left = (viewSize.Width - nWidth) / 2 + offsetX;
            var top = (viewSize.Height - nHeight) / 2 + offsetY;

            return new Rect(left, top, nWidth, nHeight);
        }


        private double ConverterRound(double value)
        {
            // Rounds to four decimal places with ties going away from zero, unlike the banker's
            // rounding in CalcBasicWidthHeight.
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }
    }
}
