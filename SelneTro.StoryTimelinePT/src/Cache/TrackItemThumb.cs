/*
 * Plans and extracts the thumbnail strip for one video clip on a timeline track. The constructor
 * takes a filled TrackItemThumbModel and makes a cache folder named by the MD5 of the video path.
 * It then lays out the strip at once: GeneratePerThumb turns the clip's in and out frames into a
 * source frame range, and CreateThumbList cuts the clip's width into 90-unit slots, each aimed at
 * one frame. DoWork, run later on a queue, walks that list in order, extracts each frame to
 * "<frame>.png" through IFFmpeg and reports each ready image through the model's callback.
 * TokenSource is shared with the queue, and DoWork checks it before each slot.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Cache.Video;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Cache
{
    public class TrackItemThumb
    {
        private readonly ILog _logger = Application.Current.GetService<ILog>();
        private readonly string _defaultThumbImageFilePath;
        /// <summary>
        /// Filled once by the constructor; DoWork and UseBeforeImage read it by position.
        /// </summary>
        private List<VideoThumbImage> _thumbImages = new List<VideoThumbImage>();
        /// <summary>
        /// Handed to the task queue together with this instance; a cancel stops DoWork before the
        /// next slot.
        /// </summary>
        public CancellationTokenSource TokenSource { get; private set; } = new CancellationTokenSource();
        private TrackItemThumbModel _thumbModel;

        private readonly string _outputDir;
        private const int ThumbWidth = 90;
        private const int ThumbHeight = ThumbWidth;
        /// <summary>
        /// Clip width in the same units as ThumbWidth, set in GeneratePerThumb before
        /// CreateThumbList reads it.
        /// </summary>
        private int TotalWidth;
        /// <summary>
        /// Sum of the slot widths handed out so far in CreateThumbList; each step's remainder is
        /// measured against it.
        /// </summary>
        private int AccruedWidth = 0;

        public TrackItemThumb(TrackItemThumbModel thumbModel)
        {
            _thumbModel = thumbModel;
            // The folder name comes from the video path and not the clip, so clips of the same
            // video share extracted frames.
            _outputDir = Path.Combine(PathUtils.TimeLineCachePath, MD5Utl.GetMD5String(_thumbModel.VideoFile));
            _defaultThumbImageFilePath = thumbModel.DefaultThumbImageFilePath;
            Initialize();
        }

        private void Initialize()
        {
            if (!Directory.Exists(_outputDir))
            {
                Directory.CreateDirectory(_outputDir);
            }
            GeneratePerThumb();
        }

        private void GeneratePerThumb()
        {
            _thumbImages.Clear();
            var sourceSpeed = _thumbModel.Speed;
            var framePerUnit = _thumbModel.FramePerUnit * sourceSpeed;
            var i = _thumbModel.InVal; //clip src start frame;
            var j = _thumbModel.OutVal;
            var startFrame = i;
            var endFrame = j;
            var totalFrame = _thumbModel.SourceTotalFrames - 1;
            var speedTotalFrame = _thumbModel.SourceSpeedTotalFrames;
            // Mirror the range for a reversed clip. Example: SourceSpeedTotalFrames 1000, InVal
            // 100 and OutVal 299 give startFrame 700 and endFrame 899, the same span counted from
            // the other end.
            if (_thumbModel.Reverse)
            {
                startFrame = speedTotalFrame - j - 1;
                endFrame = startFrame + (j - i);
            }

            // Scale to source frames by speed. Speed 2 turns 700..899 into 1400..1798; the end is
            // then kept between 1 and SourceTotalFrames - 1.
            startFrame = (int)(startFrame * sourceSpeed);
            endFrame = (int)(endFrame * sourceSpeed);
            if (endFrame == 0) { endFrame = 1; }
            if (endFrame > totalFrame) { endFrame = totalFrame; }
            // Source frames covered by one 90-unit slot.
            var perWidthFrame = ThumbWidth * framePerUnit;
            // Example: InVal 100, OutVal 299 and FramePerUnit 1 give TotalWidth 200.
            TotalWidth = (int)((j - i + 1) / _thumbModel.FramePerUnit);
            CreateThumbList(startFrame, endFrame, perWidthFrame, framePerUnit);
            // Flip the list so a reversed clip's strip starts with the highest frame.
            if (_thumbModel.Reverse)
            {
                _thumbImages.Reverse();
            }
        }

        private void CreateThumbList(int startFrameIndex, int endFrameIndex, double perWidthFrame, double framePerUnit)
        {
            var nextStartFrameIndex = startFrameIndex;
            // One slot per full 90 units, at least one. TotalWidth 200 gives 2 slots; on the last
            // one the remainder 200 - 90 - 90 = 20 is under half a slot, so that slot widens to
            // 110. With 230 the remainder 50 is at least half, so a third slot 50 wide is added.
            // With 40 the single slot gets -50 and shrinks to 40.
            var length = TotalWidth / ThumbWidth;
            if (length == 0) { length = 1; }
            for (var i = 0; i < length; i++)
            {
                var image = CreateVideoThumbImage(nextStartFrameIndex, (int)perWidthFrame, endFrameIndex);
                // The next slot starts one slot's worth of source frames later.
                nextStartFrameIndex += (int)(framePerUnit * ThumbWidth);
                _thumbImages.Add(image);
                var remainderWidth = TotalWidth - image.Width - AccruedWidth;
                if (remainderWidth < ThumbWidth)
                {
                    if (i == length - 1)
                    {
                        if ((remainderWidth * 1.0) / ThumbWidth >= 0.5)
                        {
                            var image1 = CreateVideoThumbImage(nextStartFrameIndex, (int)perWidthFrame, endFrameIndex);
                            image1.Width = remainderWidth;
                            _thumbImages.Add(image1);
                        }
                        else
                        {
                            image.Width += remainderWidth;
                        }
                    }
                    else
                    {
                        image.Width += remainderWidth;
                    }
                }
                AccruedWidth += image.Width;
            }
        }

        /// <summary>
        /// Aims at the middle of the slot's frame span, or halfway to endFrameIndex when the span
        /// runs past it. Example: frame 0 and perWidthFrame 90 give 45; with endFrameIndex 30 they
        /// give 15.
        /// </summary>
        private VideoThumbImage CreateVideoThumbImage(int frame, int perWidthFrame, int endFrameIndex)
        {

            var frameIndex = frame + perWidthFrame / 2;
            if (frameIndex > endFrameIndex)
            {
                frameIndex = frame + (endFrameIndex - frame) / 2;
            }
            return new VideoThumbImage()
            {
                FrameIndex = frameIndex,
                Width = ThumbWidth,
                Height = ThumbHeight,
                IsDefault = false,
                IsArea = false,
                ThumbCacheId = _thumbModel.ThumbCacheId
            };
        }

        /// <summary>
        /// When the model is marked not found, each slot gets the default image path and is
        /// reported without extraction; otherwise each slot goes through GenerateThumbByFrame.
        /// </summary>
        public void DoWork()
        {
            var token = TokenSource.Token;
            int m = _thumbImages.Count;
            bool isNotFound = _thumbModel.IsNotFound;
            for (var i = 0; i < m; i++)
            {
                if (token.IsCancellationRequested) return;

                token.ThrowIfCancellationRequested();

                var thumbImage = _thumbImages[i];

                // The cache name is the frame index alone, so it is shared with other clips of the
                // same video.
                var thumbFile = Path.Combine(_outputDir, $"{thumbImage.FrameIndex}.png");
                if (isNotFound)
                {
                    thumbFile = this._defaultThumbImageFilePath;
                    thumbImage.ThumbFile = thumbFile;
                    _thumbModel.GetThumbImageSuccessAction?.Invoke(thumbImage);
                }
                else
                {
                    GenerateThumbByFrame(thumbFile, i, thumbImage, token);
                }
            }
        }

        /// <summary>
        /// The token is checked after extraction, so a task cancelled meanwhile reports nothing
        /// more. On success the slot is reported. On failure the first slot goes to
        /// UseDefaultThumbImage and later ones to UseBeforeImage; neither fallback invokes the
        /// callback from here.
        /// </summary>
        private void GenerateThumbByFrame(string thumbFile, int index, VideoThumbImage thumbImage,
            CancellationToken token)
        {
            var isSuccess = FrameToImage(_thumbModel.VideoFile, thumbImage.FrameIndex, thumbFile, thumbImage.Width,
                thumbImage.Height);
            if (token.IsCancellationRequested) return;
            if (isSuccess && File.Exists(thumbFile))
            {
                thumbImage.ThumbFile = thumbFile;
                _thumbModel.GetThumbImageSuccessAction?.Invoke(thumbImage);
            }
            else
            {
                if (index == 0) { UseDefaultThumbImage(thumbImage, thumbFile); }
                else { UseBeforeImage(thumbImage, thumbFile, index); }
            }
        }

        #region get single image

        /// <summary>
        /// An existing file counts as success, so earlier output is reused without calling FFmpeg;
        /// extraction is requested at ThumbWidth by ThumbHeight.
        /// </summary>
        private bool FrameToImage(string input, int frame, string outputFile, int width, int height)
        {
            if (File.Exists(outputFile)) return true;
            return Application.Current.GetService<IFFmpeg>().VideoFrameToImage(input, frame, outputFile, ThumbWidth,
                ThumbHeight);
        }

        /// <summary>
        /// Acts only when thumbFile is missing: it copies the previous slot's file into it if that
        /// file exists. The Count check keeps i - 1 inside the list.
        /// </summary>
        private void UseBeforeImage(VideoThumbImage thumbImage, string thumbFile, int i)
        {
            if (File.Exists(thumbFile)) return;
            thumbImage.IsDefault = false;
            var beforeIndex = i - 1;
            if (beforeIndex >= 0 && _thumbImages?.Count >= i)
            {
                var beforeImage = _thumbImages[beforeIndex];
                if (beforeImage != null)
                {
                    if (File.Exists(beforeImage.ThumbFile))
                    {
                        File.Copy(beforeImage.ThumbFile, thumbFile, true);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when thumbFile exists: a zero-length file is overwritten with the default
        /// image, copy errors are logged, and the slot then points at thumbFile.
        /// </summary>
        private void UseDefaultThumbImage(VideoThumbImage thumbImage, string thumbFile)
        {
            if (!File.Exists(thumbFile)) return;
            try
            {
                var fileInfo = new FileInfo(thumbFile);
                if (fileInfo.Length == 0)
                {
                    File.Copy(_defaultThumbImageFilePath, thumbFile, true);
                }
            }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "use default thumb image", e);
            }
            thumbImage.ThumbFile = thumbFile;
            thumbImage.IsDefault = false;
        }
        #endregion
    }

    /// <summary>
    /// Settings for one TrackItemThumb, filled by VideoThumbImageTaskManager from a track item.
    /// InVal and OutVal are clip frames already trimmed to the visible part of the track.
    /// </summary>
    public class TrackItemThumbModel
    {
        public bool IsNotFound { get; set; }
        public string VideoFile { get; set; }
        public int InVal { get; set; }
        public int OutVal { get; set; }
        public int SourceTotalFrames { get; set; }
        public int SourceSpeedTotalFrames { get; set; }
        public double Speed { get; set; }
        public bool Reverse { get; set; }
        public double FramePerUnit { get; set; }
        public string ThumbCacheId { get; set; }
        public string DefaultThumbImageFilePath { get; set; }
        /// <summary>
        /// Called once per reported slot; may be null.
        /// </summary>
        public Action<VideoThumbImage> GetThumbImageSuccessAction;
    }
}
