/*
 * Draws small PNG pictures in the temp folder and runs BackgroundImage.ApplyFilter on them with a
 * 160x90 view size. The result is then read back from the same path, so ApplyFilter is expected to
 * overwrite its input file. One test crops the right half off a red-and-blue picture and expects a
 * 160x90 image with the red square between black bars. The other expects a picture too narrow to
 * scale to keep its original size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.OperationFlow.SimpleTrack.Edit;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// Simple-track edit background: the clip's thumbnail is cropped and fitted into the view.
    /// </summary>
    public class BackgroundImageTests
    {
        /// <summary>
        /// 200x100 picture, left half red, right half blue.
        /// </summary>
        private static string WriteThumb()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (var bmp = new Bitmap(200, 100))
            using (var g = Graphics.FromImage(bmp))
            {
                g.FillRectangle(Brushes.Red, 0, 0, 100, 100);
                g.FillRectangle(Brushes.Blue, 100, 0, 100, 100);
                bmp.Save(path);
            }
            return path;
        }

        private static AddClipContent Clip()
        {
            // Width and Height match the 200x100 picture WriteThumb draws, so the clip model and
            // the file on disk agree.
            return new AddClipContent { RawModel = new MaterialModel { Width = 200, Height = 100 } };
        }

        private static Color Pixel(string path, int x, int y)
        {
            using (var bmp = new Bitmap(path))
            {
                return bmp.GetPixel(x, y);
            }
        }

        /// <summary>
        /// Thresholds are used instead of exact colours so that resampling during the scale does
        /// not break the checks.
        /// </summary>
        private static bool IsRed(Color c) => c.R > 200 && c.B < 60;
        private static bool IsBlack(Color c) => c.R < 40 && c.G < 40 && c.B < 40;

        [Fact]
        public void CroppedThumbIsFittedIntoTheViewWithBlackBars()
        {
            var path = WriteThumb();
            var clip = Clip();
            // Crop 50% off the right (values are 1/10000): only the red square is left.
            clip.EffectIds.Add(new AddFilterContent
            {
                FilterType = FilterType.BackgroundCrop.ToString(),
                Property = new Dictionary<object, object> { { "left", "0" }, { "top", "0" }, { "right", "5000" }, { "bottom", "0" } }
            });

            // After the crop the red square is 100x100. Fitted into 160x90 it becomes 90x90,
            // centred with (160 - 90) / 2 = 35 pixel black bars on each side. So x = 10 and x =
            // 150 fall in the bars and x = 80 falls in the red.
            new BackgroundImage(null).ApplyFilter(path, clip, new Size(160, 90));

            using (var result = new Bitmap(path))
            {
                Assert.Equal(new Size(160, 90), result.Size);
            }
            Assert.True(IsBlack(Pixel(path, 10, 45)));
            Assert.True(IsRed(Pixel(path, 80, 45)));
            Assert.True(IsBlack(Pixel(path, 150, 45)));
            File.Delete(path);
        }

        [Fact]
        public void ThumbTooNarrowToScaleLeavesTheFileAsItWas()
        {
            // 1x100 fits into 160x90 as 0 wide, so the scale fails.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (var bmp = new Bitmap(1, 100))
            {
                bmp.Save(path);
            }
            var clip = new AddClipContent { RawModel = new MaterialModel { Width = 1, Height = 100 } };

            // Worked case: the height scales by 90 / 100 = 0.9, which gives a width of 1 × 0.9 =
            // 0.9 and so 0 once truncated to whole pixels.
            new BackgroundImage(new NoLog()).ApplyFilter(path, clip, new Size(160, 90));

            using (var result = new Bitmap(path))
            {
                Assert.Equal(new Size(1, 100), result.Size);
            }
            File.Delete(path);
        }

        /// <summary>
        /// Drops every message, so ApplyFilter gets a logger without any logging setup.
        /// </summary>
        private class NoLog : ILog
        {
            public void Log(LogType type, string message, Exception ex = null)
            {
            }
        }
    }
}
