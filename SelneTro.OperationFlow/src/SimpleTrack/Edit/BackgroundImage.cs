/*
 * Rewrites a clip's background thumbnail file to match the clip's edit settings. ApplyFilter loads
 * the image into memory, crops it by the clip's BackgroundCrop effect, scales it to fit the render
 * size with its aspect kept, centers it on a black canvas of exactly that size, applies flips and
 * rotation, and saves it back over the same path as JPEG. The private helpers each read one
 * setting or do one drawing step. Crop, scale, merge and rotate each yield a new bitmap, and the
 * bitmap it replaces is disposed at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Edit
{
    public class BackgroundImage
    {
        private ILog _Logger = null;
        public BackgroundImage(ILog logger)
        {
            this._Logger = logger;
        }
        /// <summary>
        /// Nothing is written when the file is missing or scaling throws. Crop fractions are
        /// applied to the clip's raw material width and height, while scaling uses the bitmap's
        /// size after cropping.
        /// </summary>
        public void ApplyFilter(string imagePath, AddClipContent clipContent, Size size)
        {
            if (!File.Exists(imagePath))
            {
                this._Logger.Log(LogFactory.LogType.WARN,"not found edit thumb image.");
                return;
            }

            Bitmap bitmap = this.GetImage(imagePath);

            var imageWidth = clipContent.RawModel.Width;
            var imageHeight = clipContent.RawModel.Height;

            var cropRect = this.GetCropRect(clipContent, imageWidth, imageHeight);

            // The angle is read before scaling because CalculateScale uses it when evening the
            // horizontal offset.
            this.GetFlipAndRotateAngle(clipContent, out var isHflip, out var isVflip, out var angle);

            // Rectangle.Empty means there is no crop effect or its values could not be read, so
            // the whole image is kept.
            if (cropRect != Rectangle.Empty)
            {
                Bitmap result = ImageFilter.Crop(bitmap, cropRect);
                bitmap.Dispose();

                bitmap = result;
            }

            this.CalculateScale(bitmap.Width, bitmap.Height
                , size.Width, size.Height
                , angle, out Rectangle dstRect);

            // If scaling throws, the current bitmap is disposed and the original file stays as it
            // was.
            try
            {
                Bitmap result = ImageFilter.Scale(bitmap,new Size(dstRect.Width,dstRect.Height));
                bitmap.Dispose();

                bitmap = result;
            }
            catch (Exception e)
            {
                this._Logger.Log(LogFactory.LogType.ERROR, "image scale filter fail.", e);
                bitmap?.Dispose();
                return;
            }

            // The canvas is always size.Width by size.Height, and the scaled image sits at
            // dstRect.Location.
            var mergeResult = this.Merge(bitmap, size, dstRect.Location);
            bitmap.Dispose();

            bitmap = mergeResult;
            // Flips act on the whole canvas, black border included, and no new bitmap is taken
            // back from them.
            if (isHflip)
            {
                ImageFilter.FlipH(bitmap);
            }
            if (isVflip)
            {
                ImageFilter.FlipV(bitmap);
            }

            if (angle != 0)
            {
                Bitmap rotateResult = ImageFilter.Rotate(bitmap, angle);
                bitmap.Dispose();

                bitmap = rotateResult;
            }

            // Saving over imagePath works because GetImage copied the pixels and closed its file
            // stream.
            using (bitmap)
            {
                bitmap.Save(imagePath, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// 有请求文件句柄的方式获取图片实例对象
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private Bitmap GetImage(string imagePath)
        {
            FileStream fsImage;

            using (fsImage = new FileStream(imagePath, FileMode.Open))
            using (var image = Image.FromStream(fsImage))
            {
                // The copy detaches the pixels from the stream, which an image from
                // Image.FromStream needs kept open, so the stream and the source image can be
                // disposed here.
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// 获取裁剪区的大小
        /// </summary>
        private Rectangle GetCropRect(AddClipContent clipContent, int imageWidth, int imageHeight)
        {
            // Stays Empty when there is no crop effect or a value is missing or unparsable,
            // because the rectangle is assigned only after all four values are read.
            Rectangle cropRect = Rectangle.Empty;
            var filterContent = clipContent.EffectIds.FirstOrDefault(eff => eff.FilterType == FilterType.BackgroundCrop.ToString());
            if (filterContent != null)
            {
                try
                {
                    // Values are in ten-thousandths of the dimension: with imageWidth 1920, left
                    // 2500 and right 2500 give x 480, r 480 and a width of 960.
                    var left = double.Parse(filterContent.Property["left"].ToString()) / 10000;
                    var top = double.Parse(filterContent.Property["top"].ToString()) / 10000;
                    var right = double.Parse(filterContent.Property["right"].ToString()) / 10000;
                    var bottom = double.Parse(filterContent.Property["bottom"].ToString()) / 10000;

                    var x = (int)(imageWidth * left);
                    var y = (int)(imageHeight * top);
                    var r = (int)(imageWidth * right);
                    var b = (int)(imageHeight * bottom);

                    var w = imageWidth - x - r;
                    var h = imageHeight - y - b;

                    cropRect = new Rectangle(x, y, w, h);
                }
                catch (Exception e)
                {
                    this._Logger.Log(LogFactory.LogType.ERROR, "get edit background crop filter fail.", e);
                }
            }

            return cropRect;
        }

        /// <summary>
        /// 获取翻转和旋转角度
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="flipH"></param>
        /// <param name="flipV"></param>
        /// <param name="angle"></param>
        private void GetFlipAndRotateAngle(AddClipContent clipContent, out bool flipH, out bool flipV, out int angle)
        {
            flipH = false;
            flipV = false;
            angle = 0;

            if (clipContent.AttributeInfo != null)
            {
                //翻转参数
                flipH = clipContent.AttributeInfo.FlipH;
                flipV = clipContent.AttributeInfo.FlipV;

                //旋转参数
                if (clipContent.AttributeInfo.FilterRotate != null)
                {
                    const string ROTATE_X = "transition.fix_rotate_x";
                    object val = "";
                    if (clipContent.AttributeInfo.FilterRotate.Property.TryGetValue(ROTATE_X, out val))
                    {
                        // A value that is not an integer string makes int.Parse throw, and nothing
                        // on the way through ApplyFilter catches it.
                        angle = int.Parse(val.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 计算缩放等比比例
        /// </summary>
        /// <param name="srcWidth"></param>
        /// <param name="srcHeight"></param>
        /// <param name="renderWidth"></param>
        /// <param name="renderHeight"></param>
        /// <param name="angle"></param>
        /// <param name="dstRect"></param>
        private void CalculateScale(int srcWidth, int srcHeight, int renderWidth, int renderHeight, int angle,
            out Rectangle dstRect)
        {
            dstRect = new Rectangle();

            // The smaller ratio wins so the image fits. With render 1920x1080, a 1000x500 source
            // has ratios 1.92 and 2.16, so the else branch gives 1920x960 at X 0, Y 60.
            double widthRatio = (double)renderWidth / srcWidth;
            double heightRatio = (double)renderHeight / srcHeight;
            if (widthRatio > heightRatio)
            {
                // Height limits here. An 803x1000 source gives 803 x 1.08 = 867.24, rounded to 867
                // and evened to 866; X is (1920 - 866) / 2 = 527, which is odd, so with angle 0 it
                // becomes 526.
                dstRect.Width = (int)Math.Round(srcWidth * heightRatio, 0, MidpointRounding.ToEven);
                dstRect.Height = (int)Math.Round(srcHeight * heightRatio, 0, MidpointRounding.ToEven);

                //为了和视频宽度匹配
                if (dstRect.Width % 2 != 0)
                {
                    dstRect.Width -= 1;
                }

                dstRect.X = (int)Math.Ceiling((double)((renderWidth - dstRect.Width) / 2));
                dstRect.Y = (int)Math.Ceiling((double)((renderHeight - dstRect.Height) / 2));

                //为了和视频偏移量匹配
                if (angle == 0 && dstRect.X > 1 && dstRect.X % 2 != 0)
                {
                    dstRect.X -= 1;
                }
            }
            else
            {
                // Neither width nor offset is evened in this branch, which also handles equal
                // ratios.
                dstRect.Width = (int)Math.Round(srcWidth * widthRatio, 0, MidpointRounding.ToEven);
                dstRect.Height = (int)Math.Round(srcHeight * widthRatio, 0, MidpointRounding.ToEven);

                dstRect.X = (int)Math.Floor((double)((renderWidth - dstRect.Width) / 2));
                dstRect.Y = (int)Math.Floor((double)((renderHeight - dstRect.Height) / 2));
            }
        }

        /// <summary>
        /// 合并图片到画布
        /// </summary>
        /// <param name="source"></param>
        /// <param name="size"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private Bitmap Merge(Bitmap source, Size size, Point point)
        {
            // Source and destination rectangles have the same size, so the image is only
            // positioned, not scaled; the black fill shows wherever the image does not cover the
            // canvas.
            var renderRect = new RectangleF(0, 0, source.Width, source.Height);
            var clipRect = new RectangleF(point.X, point.Y, source.Width, source.Height);

            var bmp = new Bitmap(size.Width, size.Height, source.PixelFormat);
            using (var graphics = Graphics.FromImage(bmp))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.FillRectangle(Brushes.Black, new RectangleF(0, 0, bmp.Width, bmp.Height));
                graphics.DrawImage(source, clipRect, renderRect, GraphicsUnit.Pixel);

                graphics.Save();
            }

            return bmp;
        }
    }
}
