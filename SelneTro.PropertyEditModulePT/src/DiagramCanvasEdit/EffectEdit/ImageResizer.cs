/*
 * Static System.Drawing helpers that the effect layer chains in order: stretch an image to a size,
 * copy a rectangle out of it, then encode the result as a frozen WPF BitmapSource. ResizeImage and
 * CropImage each return a new bitmap that the caller owns and disposes.
 */
using SelneTro.Bridge.Common;
using SelneTro.Models.Model.EnumType;
using SelneTro.RatioService;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.EffectEdit
{
    //
    // 摘要:
    //     图片裁剪,缩放
    class ImageResizer
    {
        /// <summary>
        /// Stretches the whole source to exactly width by height with bicubic filtering, so keeping
        /// the aspect ratio is up to the caller.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            int w = width;
            int h = height;

            var normalizedBitmap = new System.Drawing.Bitmap(w, h);
            using (var g = System.Drawing.Graphics.FromImage(normalizedBitmap))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, w, h);
            }


            return normalizedBitmap;
        }

        /// <summary>
        /// The target bitmap is the crop size truncated to int. It is cleared to transparent, then
        /// cropArea, read in source pixels, is drawn to fill it.
        /// </summary>
        public static System.Drawing.Bitmap CropImage(System.Drawing.Image source, System.Drawing.RectangleF cropArea)
        {
            var cropped = new System.Drawing.Bitmap((int)cropArea.Width, (int)cropArea.Height);
            using (var g = System.Drawing.Graphics.FromImage(cropped))
            {
                g.Clear(System.Drawing.Color.Transparent);
                g.DrawImage(source, new System.Drawing.Rectangle(0, 0, cropped.Width, cropped.Height), cropArea, System.Drawing.GraphicsUnit.Pixel);
                g.Save();
            }

            return cropped;
        }

        public static System.Windows.Media.Imaging.BitmapSource BitmapToImageSource(System.Drawing.Image bitmap)
        {
            try
            {
                // Encoding through PNG keeps alpha. OnLoad reads the whole stream during EndInit,
                // so the image no longer needs the stream once it is disposed, and Freeze lets the
                // image be used across threads. Any failure returns null.
                using (MemoryStream memory = new MemoryStream())
                {
                    bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                    memory.Position = 0;
                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memory;
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
