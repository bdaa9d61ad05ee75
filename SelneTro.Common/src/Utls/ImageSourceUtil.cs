using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Image loading, material thumbnails and GIF helpers for the parts below the timeline
    /// (the timeline keeps its own copy in SelneTro.StoryTimelinePT.Helper).
    /// </summary>
    public static class ImageSourceUtil
    {
        #region Methods
        /// <summary>
        /// Decodes the file fully into memory (no handle stays open); null when the file is missing.
        /// </summary>
        public static ImageSource GetImageSource(string imgPath)
        {
            return GetImageSource(imgPath, 0, 0);
        }

        /// <summary>
        /// As <see cref="GetImageSource(string)"/>, decoded at the given pixel size (0 = original).
        /// </summary>
        public static ImageSource GetImageSource(string imgPath, int width, int height)
        {
            if (string.IsNullOrEmpty(imgPath) || !File.Exists(imgPath))
            {
                return null;
            }
            using (var ms = new MemoryStream(File.ReadAllBytes(imgPath)))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                if (width > 0)
                    image.DecodePixelWidth = width;
                if (height > 0)
                    image.DecodePixelHeight = height;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// A 150 px high thumbnail of an image, cached under the MD5 of its path.
        /// </summary>
        public static string GetThumbImageOfMaterialView(string imgPath, string materialId)
        {
            if (!File.Exists(imgPath))
                return string.Empty;
            var thumbFile = GetThumbFile(imgPath);
            if (!File.Exists(thumbFile))
            {
                using (var bitmap = (Bitmap)Image.FromFile(imgPath))
                {
                    var thumbHeight = 150;
                    var thumbWidth = (int)(thumbHeight * bitmap.Width * 1.0 / bitmap.Height);
                    using (var thumb = bitmap.GetThumbnailImage(thumbWidth, thumbHeight, null, IntPtr.Zero))
                    {
                        thumb.Save(thumbFile);
                    }
                }
            }
            return thumbFile;
        }

        /// <summary>
        /// Deletes the cached thumbnail of <paramref name="imgPath"/>.
        /// </summary>
        public static void DeleteThumImagePathFile(string imgPath)
        {
            var thumbFile = GetThumbFile(imgPath);
            if (File.Exists(thumbFile))
            {
                try
                {
                    File.Delete(thumbFile);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Number of frames of a GIF; 0 when the file is missing.
        /// </summary>
        public static int GetFramesOfGif(string gifPath)
        {
            if (!File.Exists(gifPath))
                return 0;
            using (var fs = new FileStream(gifPath, FileMode.Open, FileAccess.Read))
            {
                return new GifBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames.Count;
            }
        }

        /// <summary>
        /// Writes the first frame of a GIF as JPEG.
        /// </summary>
        public static void ConvertGifToJpg(string gifPath, string jpgPath)
        {
            if (!File.Exists(gifPath))
                return;
            using (var fs = new FileStream(gifPath, FileMode.Open, FileAccess.Read))
            using (var output = new FileStream(jpgPath, FileMode.Create))
            {
                var decoder = new GifBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(decoder.Frames[0]);
                encoder.Save(output);
            }
        }

        /// <summary>
        /// The image as a GDI+ bitmap that does not lock the file.
        /// </summary>
        public static Image ToBitmapFromFile(string filePath)
        {
            using (var ms = new MemoryStream(File.ReadAllBytes(filePath)))
            using (var source = new Bitmap(ms))
            {
                return new Bitmap(source);
            }
        }

        private static string GetThumbFile(string imgPath)
        {
            var thumbDic = Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb");
            Directory.CreateDirectory(thumbDic);
            return Path.Combine(thumbDic, $"{MD5Utl.GetMD5String(imgPath)}_150{Path.GetExtension(imgPath)}");
        }
        #endregion
    }
}
