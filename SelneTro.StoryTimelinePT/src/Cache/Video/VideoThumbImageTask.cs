/*
 * Builds and runs a thumbnail job for one video track item. The constructor maps the item's
 * visible track range onto source frames. Run calls DoWork, which first plans evenly spaced frames
 * in Initialize and then extracts each one through IFFmpeg into a cache folder named by the MD5 of
 * the source path. When extraction fails it falls back to a default or earlier image, and it
 * reports each processed image through the callback. Dispose cancels the token and clears
 * TokenSource, after which Run does nothing; TaskState moves to Running, and to Completed only
 * when the loop finishes.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Cache.Video
{
    public class VideoThumbImageTask : IDisposable
    {
        /// <summary>
        /// Id of the track item this job belongs to.
        /// </summary>
        public string TrackItemModelId { get; set; }
        private readonly ILog _logger = Application.Current.GetService<ILog>();
        private readonly Action<VideoThumbImage> _getThumbImageSuccessAction;
        private readonly string _defaultThumbImageFilePath;
        private readonly double _framePerUnit;
        private readonly bool _isReverse;
        private readonly string _outputDir;
        private readonly double _sourceSpeed;
        private readonly string _sourceFilePath;

        /// <summary>
        /// Inclusive source frame, computed in the constructor.
        /// </summary>
        private readonly int _displayStartFrameIndex; //素材展示开始帧
        /// <summary>
        /// Exclusive source frame, computed in the constructor.
        /// </summary>
        private readonly int _displayEndFrameIndex; //素材展示结束帧
        /// <summary>
        /// Filled by Initialize and reversed in place by DoWork for reversed items.
        /// </summary>
        private readonly List<VideoThumbImage> _thumbImages = new List<VideoThumbImage>();
        public CancellationTokenSource TokenSource { get; private set; } = new CancellationTokenSource();
        private readonly string _thumbCacheId;
        private readonly bool _isNotFound;
        public ThumbImageTaskState TaskState { get; set; }
        public VideoThumbImageTask(VideoTrackItemModel videoTrackItemModel, Action<VideoThumbImage> getThumbImageSuccessAction)
        {
            TrackItemModelId = videoTrackItemModel.Id;
            _thumbCacheId = videoTrackItemModel.ThumbCacheId;
            _isNotFound = videoTrackItemModel.IsNotFound;
            _outputDir = Path.Combine(PathUtils.TimeLineCachePath, MD5Utl.GetMD5String(videoTrackItemModel.SourceFilePath));
            _defaultThumbImageFilePath = videoTrackItemModel.DefaultThumbImageFilePath;
            _getThumbImageSuccessAction = getThumbImageSuccessAction;
            _sourceFilePath = videoTrackItemModel.SourceFilePath;
            _framePerUnit = videoTrackItemModel.FramePerUnit;
            _sourceSpeed = videoTrackItemModel.SourceSpeed;
            _isReverse = videoTrackItemModel.IsReverse;
            // Example: SourceStartFrameIndex 100, TrackStartFrameIndex 50 and
            // TrackDisplayStartFrameIndex 80 give 100 + 80 - 50 = 130. A display start before the
            // track start is clamped to the track start.
            var trackDisplayStartFrameIndex = Math.Max(videoTrackItemModel.TrackDisplayStartFrameIndex, videoTrackItemModel.TrackStartFrameIndex);
            _displayStartFrameIndex = videoTrackItemModel.SourceStartFrameIndex + trackDisplayStartFrameIndex - videoTrackItemModel.TrackStartFrameIndex;
            // Example: TrackDisplayEndFrameIndex 200 and TrackEndFrameIndex 300 give 100 + 200 -
            // 50 + 1 = 251; the +1 makes the end exclusive.
            var trackDisplayEndFrameIndex = Math.Min(videoTrackItemModel.TrackDisplayEndFrameIndex, videoTrackItemModel.TrackEndFrameIndex);
            _displayEndFrameIndex = videoTrackItemModel.SourceStartFrameIndex + trackDisplayEndFrameIndex - videoTrackItemModel.TrackStartFrameIndex + 1;
            // A non-positive end falls back to a length derived from _framePerUnit.
            if (_displayEndFrameIndex <= 0)
            {
                _displayEndFrameIndex = (int)Math.Ceiling(5000 / _framePerUnit);
            }
        }

        /// <summary>
        /// Runs the whole job on the caller's thread; returns at once after Dispose.
        /// </summary>
        public void Run()
        {
            if (TokenSource == null) return;
            DoWork(TokenSource.Token);
        }

        /// <summary>
        /// An existing file counts as success, so cached frames are not extracted again; output is
        /// requested at 90 by 90.
        /// </summary>
        private bool FrameToImage(string input, int frame, string outputFile)
        {
            if (File.Exists(outputFile)) return true;
            return Application.Current.GetService<IFFmpeg>().VideoFrameToImage(input, frame, outputFile, 90,
                90);
        }

        /// <summary>
        /// Acts only when thumbFile is missing: it copies the previous image's file into it if that
        /// file exists.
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
        /// Acts only when thumbFile exists: it replaces a zero-length file with the default image
        /// and logs copy errors.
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

        #region initialize

        /// <summary>
        /// If _framePerUnit is zero, the list stays empty and DoWork reports nothing.
        /// </summary>
        private void Initialize()
        {
            if (!Directory.Exists(_outputDir))
            {
                Directory.CreateDirectory(_outputDir);
            }
            _thumbImages.Clear();
            if (_framePerUnit != 0)
            {
                // Example: 251 - 130 gives 121 frames.
                var totalFrames = this._displayEndFrameIndex - this._displayStartFrameIndex;
                if (totalFrames <= 0)
                {
                    totalFrames = (int)_framePerUnit;
                }

                // divider is the number of source frames per 90-unit thumbnail; count rounds up
                // and step spreads the thumbnails evenly. With _framePerUnit 1: count = ceil(121 /
                // 90) = 2 and step is 60.5, so frames 130 and 190 (floored) are planned.
                var divider = (_framePerUnit * 90);
                double count = Math.Ceiling(totalFrames / 1.0 / divider);
                double step = totalFrames / count;
                if (step <= 0) { step = 1; }

                var start = _displayStartFrameIndex;
                for (double i = 0; i < totalFrames; i += step)
                {

                    var frameIndex = start + (int)Math.Floor(i);
                    var thumbImage = new VideoThumbImage
                    {
                        FrameIndex = frameIndex,
                        IsDefault = false,
                        IsArea = false,
                        ThumbCacheId = _thumbCacheId
                    };
                    _thumbImages.Add(thumbImage);
                }
            }
        }
        #endregion
        /// <summary>
        /// Cancellation and disposal exceptions end the job quietly; any other exception is logged
        /// and stops the loop.
        /// </summary>
        private void DoWork(CancellationToken token)
        {
            try
            {
                Initialize();
                TaskState = ThumbImageTaskState.Running;
                // Reversed items report the last planned frame first.
                if (_isReverse)
                {
                    _thumbImages.Reverse();
                }
                var thumbImages = _thumbImages;
                int m = thumbImages.Count;
                for (var i = 0; i < m; i++)
                {
                    token.ThrowIfCancellationRequested();
                    var thumbImage = thumbImages[i];
                    // The name uses the speed-scaled source frame, the same index passed to FFmpeg
                    // below, so cached files match what was extracted.
                    var thumbFile = Path.Combine(_outputDir, $"{(_sourceSpeed > 0 ? (int)Math.Floor(thumbImage.FrameIndex * _sourceSpeed) : thumbImage.FrameIndex)}.png");
                    // Not-found items skip extraction and report the default image path.
                    if (_isNotFound) { thumbFile = this._defaultThumbImageFilePath; }
                    else
                    {
                        int frameIndex = thumbImage.FrameIndex;
                        if (_sourceSpeed > 0)
                        {
                            // FrameIndex is scaled to the source frame and floored. Example: speed
                            // 2 turns frame 150 into 300. A speed of zero or less uses the index
                            // as is. The cache file name uses the same source frame index.
                            frameIndex = (int)Math.Floor(thumbImage.FrameIndex * _sourceSpeed);
                        }
                        var isSuccess = FrameToImage(_sourceFilePath, frameIndex, thumbFile);
                        // Stops before reporting if cancelled during extraction.
                        token.ThrowIfCancellationRequested();
                        if (isSuccess && File.Exists(thumbFile))
                        {
                            thumbImage.ThumbFile = thumbFile;
                            _getThumbImageSuccessAction?.Invoke(thumbImage);
                            continue;
                        }
                        // After a fallback the image is still reported below with thumbFile.
                        if (i == 0)
                        {
                            UseDefaultThumbImage(thumbImage, thumbFile);
                        }
                        else
                        {
                            UseBeforeImage(thumbImage, thumbFile, i);
                        }
                    }

                    thumbImage.ThumbFile = thumbFile;

                    _getThumbImageSuccessAction?.Invoke(thumbImage);
                }

                // Reached only when every image was processed without cancellation or error.
                TaskState = ThumbImageTaskState.Completed;
            }
            catch (OperationCanceledException)
            {

            }
            catch (ObjectDisposedException) { }
            catch (Exception e)
            {
                _logger.Log(LogType.Error, "thumb image task do work", e);
            }
        }

        /// <summary>
        /// Cancels a running job and drops the source; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (TokenSource == null) return;
            TokenSource.Cancel();
            TokenSource = null;
        }
    }

    /// <summary>
    /// Per-thumbnail record passed to the callbacks.
    /// </summary>
    public class VideoThumbImage
    {
        /// <summary>
        /// Set by TrackItemThumb; the last slot may be wider or narrower than 90.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Frame the image is taken from; VideoThumbImageTask scales it by speed before extraction.
        /// </summary>
        public int FrameIndex { get; set; }
        /// <summary>
        /// Set once the image is known; may be the default image path.
        /// </summary>
        public string ThumbFile { get; set; }
        public bool IsDefault { get; set; }
        public bool IsArea { get; set; }
        /// <summary>
        /// Copied from the requesting item to tie the image back to it.
        /// </summary>
        public string ThumbCacheId { get; set; }
    }
}
