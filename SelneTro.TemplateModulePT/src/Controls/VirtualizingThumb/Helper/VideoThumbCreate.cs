/*
 * Plans the thumbnail strip for one video. It picks evenly spaced frame numbers so that the
 * thumbs, laid side by side, cover the frame count at a given frames-per-unit scale. Each frame
 * gets a PNG path in a cache folder named by the MD5 of the video path. Only the models and the
 * folder are created here; ThumbListBoxItem extracts and loads the images later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.TemplateModulePT.Models;

namespace SelneTro.TemplateModulePT.Controls.VirtualizingThumb.Helper
{
    internal class VideoThumbCreate
    {
        private string _videoFile;
        private int _fpsLength;
        private double _framePerUnit;
        private string _outputDir;

        public VideoThumbCreate(string videoFile, int fpsLength, double framePerUnit)
        {
            _videoFile = videoFile;
            _fpsLength = fpsLength;
            _framePerUnit = framePerUnit;
        }

        private List<ThumbVirtualModel> Initialize()
        {
            List<ThumbVirtualModel> models = new List<ThumbVirtualModel>();

            // Keying the folder on the video path lets every strip for the same file reuse the
            // PNGs already extracted.
            _outputDir = Path.Combine(PathUtils.TimeLineCachePath, MD5Utl.GetMD5String(_videoFile));

            if (Directory.Exists(_outputDir) == false)
            {
                Directory.CreateDirectory(_outputDir);
            }

            var end = _fpsLength - 1;

            var model = new ThumbVirtualModel();

            // Example with a thumb Width of 90 at one frame per unit: for 1001 frames, end is 1000
            // and n = ceil(1000 / 1 / 90) = ceil(11.1) = 12 thumbs.
            var n = Math.Ceiling(end / _framePerUnit / model.Width);

            // Continuing the example, delta = 1000 / 12 ≈ 83.3 frames between thumbs.
            var delta = end / n;

            if (delta <= 0)
            {
                delta = 1;
            }

            int begin = 0;

            // The index advances by the fractional step and is floored, giving frames 0, 83, 166 …
            // 916. The loop stops below end, so the final frame is not sampled, and an end of zero
            // or less yields an empty list.
            for (double index = 0; index < end; index += delta)
            {
                model = new ThumbVirtualModel();

                int frame = begin + (int) Math.Floor(index);

                model.Frame = frame;

                model.SourceFile = _videoFile;

                model.ThumbImagePath = Path.Combine(_outputDir, $"{frame}.png");

                models.Add(model);
            }

            return models;
        }

        /// <summary>
        /// 创建系列缩略图
        /// </summary>
        public List<ThumbVirtualModel> CreateThumb()
        {
            return Initialize();
        }
    }
}
