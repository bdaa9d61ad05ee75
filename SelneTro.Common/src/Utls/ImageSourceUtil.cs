/*
 * Loads image files into WPF image sources, builds and caches thumbnail files on disk, renders WPF
 * elements to PNG, and reads or converts GIF frames. The two GetImageSource overloads read the
 * file into a byte array and pass it to a WPF BitmapImage decoder. When that decoder throws, they
 * fall back to a GDI+ Bitmap converted through an HBITMAP. The thumbnail methods name cache files
 * after the MD5 string of the source path and create a file only when none exists yet, so an
 * existing thumbnail stays until it is deleted. DeleteThumImagePathFile rebuilds the same file
 * name as GetThumbImageOfMaterialView, so the two naming schemes must change together.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelneTro.Common.Utls
{
    public static class ImageSourceUtil
    {
        /// <summary>
        /// Fixed pixel size for thumbnails from GetMediaThumbImage; GetThumbnailImage stretches to
        /// exactly this size, so the source aspect ratio is not kept.
        /// </summary>
        public const int ThumbImageWidth = 90;
        public const int ThumbImageHeight = 90;

        /// <summary>
        /// Native GDI call that releases the HBITMAP handle which Bitmap.GetHbitmap allocates in
        /// GetBitmapSource; without it, every fallback decode would keep a GDI object alive.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #region method

        /// <summary>
        /// Reads the whole file into memory, so decoding works from a buffer and the file is not
        /// held open afterwards; read errors reach the caller.
        /// </summary>
        private static byte[] GetImageBytes(string filePath)
        {
            try
            {
                return File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Decodes the file at full size. A null, empty or missing path leaves the buffer null, and
        /// both decoders return null for that, so the result is null rather than an exception. If
        /// WPF decoding throws, the GDI+ path is tried with the same bytes, and an exception from
        /// that path reaches the caller.
        /// </summary>
        public static ImageSource GetImageSource(string imgPath)
        {
            byte[] imageBuffer = null;

            if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
            {
                imageBuffer = GetImageBytes(imgPath);
            }

            BitmapSource imgSource;
            try
            {
                imgSource = GetBitmapImage(imageBuffer);
            }
            catch (Exception)
            {
                imgSource = GetBitmapSource(imageBuffer);
            }

            imageBuffer = null;
            return imgSource;
        }

        /// <summary>
        /// Works like the one-argument overload but asks the decoders for a target size;
        /// GetBitmapImage and GetBitmapSource each apply width and height differently.
        /// </summary>
        public static ImageSource GetImageSource(string imgPath, int width, int height)
        {
            byte[] imageBuffer = null;

            if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
            {
                imageBuffer = GetImageBytes(imgPath);
            }

            BitmapSource imgSource = null;
            try
            {
                imgSource = GetBitmapImage(imageBuffer, width, height);
            }
            catch (Exception)
            {
                imgSource = GetBitmapSource(imageBuffer, width, height);
            }

            imageBuffer = null;
            return imgSource;
        }

        /// <summary>
        /// Thumbnails are cached by a hash of the full source path plus the file name, so sources
        /// with the same name in different folders get separate cached thumbnails.
        /// </summary>
        public static string GetMediaThumbImage(string imgPath)
        {
            // A missing source gives an empty string rather than a path, so callers must check for
            // that before loading the result.
            if (!File.Exists(imgPath))
            {
                return string.Empty;
            }
            // Example: a\pic.png becomes the MD5 string of that full path, an underscore, then
            // pic.png, so the thumbnail keeps the source file name and extension.
            string imgFile = $"{MD5Utl.GetMD5String(imgPath)}_{Path.GetFileName(imgPath)}";

            var thumbDic = Path.Combine(PathUtils.TimeLineCachePath, "ProfessionalTrackMedia");
            if (!Directory.Exists(thumbDic))
            {
                Directory.CreateDirectory(thumbDic);
            }

            var thumbFile = Path.Combine(thumbDic, imgFile);

            // A cached file is reused without checking whether the source changed after the
            // thumbnail was written.
            if (File.Exists(thumbFile))
            {
                return thumbFile;
            }

            // Image.FromFile keeps the source file locked until the bitmap is disposed, which the
            // using block does.
            try
            {
                using (Bitmap bitmap = (Bitmap)Image.FromFile(imgPath))
                {
                    var thumb = bitmap.GetThumbnailImage(ThumbImageWidth, ThumbImageHeight, null, IntPtr.Zero);
                    thumb.Save(thumbFile);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged through the ILog service taken from the application, and the
                // computed path is still returned whether or not the file was written.
                Application.Current.GetService<ILog>().Log(LogType.Error, $"get thumb({imgPath}) fail", ex);
            }

            return thumbFile;
        }

        /// <summary>
        /// Builds or reuses a thumbnail 150 pixels high whose width keeps the source aspect ratio,
        /// stored in the MaterialThumb cache folder. Unlike GetMediaThumbImage, decode and save
        /// errors are not caught here and reach the caller.
        /// </summary>
        public static string GetThumbImageOfMaterialView(string imgPath, string materialId)
        {
            if (!File.Exists(imgPath))
                return string.Empty;

            var extName = Path.GetExtension(imgPath);

            var thumbDic = Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb");
            if (!Directory.Exists(thumbDic))
            {
                Directory.CreateDirectory(thumbDic);
            }
            // The cache name comes from the MD5 string of imgPath, so a given source path always
            // maps to one thumbnail file; DeleteThumImagePathFile relies on this.
            materialId = MD5Utl.GetMD5String(imgPath);
            var thumbFile = Path.Combine(thumbDic, $"{materialId}_150{extName}");

            if (!File.Exists(thumbFile))
            {
                using (Bitmap bitmap = (Bitmap)Image.FromFile(imgPath))
                {
                    var imgWidth = bitmap.Width;
                    var imgHeight = bitmap.Height;
                    // Multiplying by 1.0 forces floating-point division; integer division would
                    // drop the fraction, so 1920 / 1080 would give 1.
                    var imgRatio = imgWidth * 1.0 / imgHeight;

                    var thumbHeight = 150;
                    // Example: a 1920 by 1080 source gives a ratio of 1.777..., so thumbWidth is
                    // (int)(150 * 1.777...) = 266, truncated toward zero.
                    var thumbWidth = (int)(thumbHeight * imgRatio);

                    //保存缩略图
                    var thumb = bitmap.GetThumbnailImage(thumbWidth, thumbHeight, null, IntPtr.Zero);
                    thumb.Save(thumbFile);
                }
            }
            return thumbFile;
        }

        /// <summary>
        /// Removes the thumbnail that GetThumbImageOfMaterialView made for imgPath by rebuilding
        /// its exact file name; nothing happens when no such file exists.
        /// </summary>
        public static void DeleteThumImagePathFile(string imgPath)
        {
            var extName = Path.GetExtension(imgPath);
            var thumbDic = Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb");
            var materialId = MD5Utl.GetMD5String(imgPath);
            var thumbFile = Path.Combine(thumbDic, $"{materialId}_150{extName}");
            if (File.Exists(thumbFile))
            {
                // Any error during deletion, such as the file being in use, is swallowed, so
                // callers never see it.
                try
                {
                    File.Delete(thumbFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// Decodes the buffer with the WPF imaging pipeline and returns a frozen BitmapImage, or
        /// null for a null or empty buffer. When only one of width or height is given, WPF scales
        /// the other to keep the aspect ratio; with both, the image is decoded to exactly that
        /// size.
        /// </summary>
        private static BitmapSource GetBitmapImage(byte[] imgBuffer, int? width = null, int? height = null)
        {
            var imageSource = new BitmapImage();
            try
            {
                if (imgBuffer == null || imgBuffer.Length == 0)
                    return null;

                imageSource.BeginInit();

                // An empty buffer returns null above, before BeginInit is called.
                if (imgBuffer != null && imgBuffer.Length > 0)
                {
                    using (var ms = new MemoryStream(imgBuffer))
                    {
                        // OnLoad makes EndInit decode the whole stream at once, which is required
                        // because the MemoryStream is disposed when the using block ends.
                        imageSource.CacheOption = BitmapCacheOption.OnLoad;
                        imageSource.StreamSource = ms;
                        if (width.HasValue)
                            imageSource.DecodePixelWidth = width.Value;
                        if (height.HasValue)
                            imageSource.DecodePixelHeight = height.Value;
                        imageSource.EndInit();
                        // Freezing makes the bitmap read-only, so it can be used from threads
                        // other than the one that created it.
                        imageSource.Freeze();
                    }
                }
            }
            catch (Exception ex)
            {
                // Closes the BeginInit block before the exception is rethrown to GetImageSource,
                // which then tries the GDI+ path.
                imageSource.EndInit();
                throw ex;
            }
            return imageSource;
        }

        /// <summary>
        /// GDI+ fallback: decodes the buffer with System.Drawing.Bitmap and turns it into a WPF
        /// BitmapSource through an HBITMAP. Returns null for a null or empty buffer.
        /// </summary>
        private static BitmapSource GetBitmapSource(byte[] buffer, int? width = null, int? height = null)
        {
            BitmapSource imageSource = null;

            if (buffer != null && buffer.Length > 0)
            {
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    using (Bitmap bitmap = new Bitmap(ms))
                    {
                        var sizeOptions = BitmapSizeOptions.FromEmptyOptions();
                        // Resizing applies only when both width and height are given; with one or
                        // neither, the bitmap keeps its decoded size.
                        if (width.HasValue && height.HasValue)
                            sizeOptions = BitmapSizeOptions.FromWidthAndHeight(width.Value, height.Value);

                        var hBitmap = bitmap.GetHbitmap();
                        try
                        {
                            imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                                hBitmap,
                                IntPtr.Zero,
                                System.Windows.Int32Rect.Empty,
                                sizeOptions);
                        }
                        finally
                        {
                            // The finally block frees the handle even when
                            // CreateBitmapSourceFromHBitmap throws.
                            DeleteObject(hBitmap);
                        }
                    }
                }
            }
            return imageSource;
        }

        /// <summary>
        /// Renders element into a PNG of imgWidth by imgHeight pixels at filePath, overwriting any
        /// existing file. The DPI given to RenderTargetBitmap is scaled so that the element's
        /// layout size fills the target. Example: an element 200 wide, imgWidth 400 and system DPI
        /// 96 give a ratio of 2 and 192 DPI, and 200 device-independent units at 192 DPI are 400
        /// pixels. An ActualWidth or ActualHeight of zero makes a ratio infinite.
        /// </summary>
        public static void SaveImageFromFrameworkElment(FrameworkElement element, int imgWidth, int imgHeight, string filePath)
        {
            ScreenUtil.GetSystemDPI(out var dpiX, out var dpiY);

            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                var horizontalRatio = imgWidth / element.ActualWidth;
                var verticalRatio = imgHeight / element.ActualHeight;

                RenderTargetBitmap bitmap = new RenderTargetBitmap(
                    imgWidth,
                    imgHeight,
                    dpiX * horizontalRatio,
                    dpiY * verticalRatio,
                    PixelFormats.Pbgra32);

                bitmap.Render(element);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// Returns the frame count of the GIF at gifPath, or 0 when the file does not exist; a file
        /// that GifBitmapDecoder cannot read throws.
        /// </summary>
        public static int GetFramesOfGif(string gifPath)
        {
            var totalFrames = 0;
            if (File.Exists(gifPath))
            {
                using (FileStream fs = new FileStream(gifPath, FileMode.Open))
                {
                    var decoder = new GifBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    totalFrames = decoder.Frames.Count;
                }
            }
            return totalFrames;
        }

        /// <summary>
        /// Writes only the first GIF frame to jpgPath as JPEG, replacing any existing file; does
        /// nothing when gifPath does not exist.
        /// </summary>
        public static void ConvertGifToJpg(string gifPath, string jpgPath)
        {
            if (File.Exists(gifPath))
            {
                using (FileStream fs = new FileStream(gifPath, FileMode.Open))
                {
                    var decoder = new GifBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    var encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(decoder.Frames[0]);
                    using (FileStream fi = new FileStream(jpgPath, FileMode.Create))
                    {
                        encoder.Save(fi);
                    }
                }
            }
        }

        /// <summary>
        /// The image as a GDI+ bitmap that does not lock the file.
        /// </summary>
        public static Image ToBitmapFromFile(string filePath)
        {
            // A GDI+ Bitmap built on a stream needs that stream for its whole life, so the copy
            // made by new Bitmap(source) is returned and both the stream and the source can be
            // disposed.
            using (var ms = new MemoryStream(File.ReadAllBytes(filePath)))
            using (var source = new Bitmap(ms))
            {
                return new Bitmap(source);
            }
        }

        #endregion
    }
}
