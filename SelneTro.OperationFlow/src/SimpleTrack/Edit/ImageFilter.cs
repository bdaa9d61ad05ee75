/*
 * Static GDI+ helpers that crop, rotate, flip and resize bitmaps. Crop, Rotate and Scale return
 * new bitmaps, which the caller must dispose. FlipH and FlipV change the given bitmap in place.
 * Scale does bilinear interpolation through unsafe pointers on pixel data locked as 24-bit RGB.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace SelneTro.OperationFlow.SimpleTrack.Edit
{
    public class ImageFilter
    {
        /// <summary>
        /// Copies cropRect from the source into a new bitmap with the source's pixel format. Any
        /// part of the rectangle outside the source keeps the black from Clear, so cropRect (-10,
        /// 0, 100, 50) gives a 10-pixel black strip on the left.
        /// </summary>
        public static Bitmap Crop(Bitmap source, Rectangle cropRect)
        {
            var target = new Bitmap(cropRect.Width, cropRect.Height, source.PixelFormat);
            var targetRect = new RectangleF(0, 0, cropRect.Width, cropRect.Height);
            using (Graphics g = Graphics.FromImage(target))
            {
                g.Clear(Color.Black);
                g.DrawImage(source, targetRect, cropRect, GraphicsUnit.Pixel);
                g.Save();
            }
            return target;
        }

        /// <summary>
        /// Rotates by angle degrees into a bitmap the same size as the source. Corners that turn
        /// outside the frame are clipped, and uncovered areas keep the new bitmap's initial pixels.
        /// </summary>
        public static Bitmap Rotate(Bitmap source, float angle)
        {
            var cx = source.Width / 2.0f;
            var cy = source.Height / 2.0f;
            var rectTo = new Rectangle(0, 0, source.Width, source.Height);
            var bmpRotated = new Bitmap(source.Width, source.Height, source.PixelFormat);
            bmpRotated.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(bmpRotated))
            {
                // Moving the origin to the centre, rotating and moving back makes the image turn
                // about its centre rather than its top-left corner.
                g.TranslateTransform(cx, cy);
                g.RotateTransform(angle);
                g.TranslateTransform(-cx, -cy);
                g.DrawImage(source, rectTo);
                g.Save();
            }
            return bmpRotated;
        }

        public static void FlipH(Bitmap source)
        {
            source.RotateFlip(RotateFlipType.RotateNoneFlipX);
        }

        public static void FlipV(Bitmap source)
        {
            // A 180-degree rotation followed by a horizontal flip gives a vertical flip.
            source.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Both bitmaps are locked as 24bppRgb, so GDI+ converts the data and pixelSize comes out
        /// as 3 whatever the source format is.
        /// </summary>
        public static unsafe Bitmap Scale(Bitmap srcBmp, Size size)
        {
            var dstWidth = size.Width;// 目标图像宽度
            var dstHeight = size.Height;// 目标图像高度
            var dstBmp = new Bitmap(dstWidth, dstHeight);

            var srcBD = srcBmp.LockBits(new Rectangle(0, 0, srcBmp.Width, srcBmp.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            var dstBD = dstBmp.LockBits(new Rectangle(0, 0, dstBmp.Width, dstBmp.Height),
                ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            var srcWidth = srcBD.Width;// 原图像宽度
            var srcHeight = srcBD.Height;// 原图像高度
            var pixelSize = Image.GetPixelFormatSize(srcBD.PixelFormat) / 8;// 图像颜色位宽，此处24位宽
            var srcStride = srcBD.Stride;// 原图像扫描宽度
            // Padding bytes at the end of each destination row, skipped after each row because
            // dstScan0 advances one byte per channel. Width 5 gives 15 pixel bytes in a 16-byte
            // stride, so the offset is 1.
            var dstOffset = dstBD.Stride - pixelSize * dstWidth;//计算差值，从目标图像的间距扣除目标宽度

            // These factors map destination coordinates back to the source. Scaling 1920 to 960
            // gives xFactor 2, so dx 10 samples source x 20.
            var xFactor = (double)srcWidth / dstWidth;// 水平伸缩系数
            var yFactor = (double)srcHeight / dstHeight;// 竖直伸缩系数

            var srcScan0 = (byte*)srcBD.Scan0.ToPointer();// 原图像首地址
            var dstScan0 = (byte*)dstBD.Scan0.ToPointer();// 目标图像首地址

            // fw holds the last source row index and fh the last source column index; they are
            // used as the limits for the y and x neighbours.
            var fw = srcHeight - 1;
            var fh = srcWidth - 1;

            for (int dy = 0; dy < dstHeight; dy++)// 按行循环
            {
                var original_y = dy * yFactor;//映射原图纵坐标

                var offset_y = (int)original_y;//映射原图整数纵坐标
                // On the last row the lower neighbour is clamped to the same row, so reads stay
                // inside the locked buffer.
                var offset1_y = offset_y == fw ? offset_y : offset_y + 1;//映射原图后一位，用于计算Y方向两个像素对目标图像的影响

                // The fraction sets the blend weights. original_y 20.25 gives row 20 a weight of
                // 0.75 and row 21 a weight of 0.25.
                var factor2_y = original_y - offset_y;//计算差值
                var factor1_y = 1 - factor2_y;

                var pSrcLine = srcScan0 + offset_y * srcStride;
                var pSrcLine1 = srcScan0 + offset1_y * srcStride;

                for (int dx = 0; dx < dstWidth; dx++)// 按列
                {
                    var original_x = dx * xFactor;//映射原图横坐标

                    var offset_x = (int)original_x;
                    var offset1_x = offset_x == fh ? offset_x : offset_x + 1;

                    var factor2_x = original_x - offset_x;
                    var factor1_x = 1 - factor2_x;

                    var p00 = pSrcLine + offset_x * pixelSize;
                    var p01 = pSrcLine + offset1_x * pixelSize;
                    var p10 = pSrcLine1 + offset_x * pixelSize;
                    var p11 = pSrcLine1 + offset1_x * pixelSize;

                    // For each channel, blend the two pixels in each row horizontally, then blend
                    // the two rows vertically. The result is truncated to a byte.
                    for (int i = 0; i < pixelSize; i++, dstScan0++, p00++, p01++, p10++, p11++)
                    {
                        *dstScan0 = (byte)(factor1_y * (factor1_x * *p00 + factor2_x * *p01) +
                                           factor2_y * (factor1_x * *p10 + factor2_x * *p11));
                    }
                }

                dstScan0 += dstOffset;
            }

            srcBmp.UnlockBits(srcBD);
            dstBmp.UnlockBits(dstBD);

            return dstBmp;
        }
    }
}
