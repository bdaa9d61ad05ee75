/*
 * Produces waveform ticks for one clip when a queue runs it. It makes sure the cache folders
 * exist, asks IFileOpration to write a data file for the source, and reads that file as one
 * integer per line. It then samples the file across the display range, applying speed and
 * direction, and keeps the loudest value per canvas column. Finally it fills gaps between columns
 * by linear steps and hands the result to the callback. TaskState moves to Running, then to
 * Completed or Cancelled, and the CancellationTokenSource is shared with the queue entry.
 */
using System;
using System.IO;
using SelneTro.Common.Base;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Cache.Audio
{
    /// <summary>
    /// 音频数据点处理task
    /// </summary>
    public class AudioThumbImageTask : IDisposable
    {
        /// <summary>
        /// Resolved once, statically, from Application.Current, so the WPF application must exist
        /// when this type is first used.
        /// </summary>
        private static readonly ILog Logger = Application.Current.GetService<ILog>();
        private readonly Action<AudioThumbImageData> _completedAction;
        /// <summary>
        /// The display range and the other settings are copied from the parameter at construction,
        /// so changing the parameter later does not affect a queued task.
        /// </summary>
        private readonly int _displayEndFrameIndex;
        private readonly int _displayStartFrameIndex;
        private readonly IFileOpration _fileOperation = Application.Current.GetService<IFileOpration>();
        private readonly double _framePerUnit;
        private readonly bool _isReverse;
        private readonly string _sourceFilePath;
        private readonly double _sourceSpeed;

        /// <summary>
        /// 构造缩略图task
        /// </summary>
        /// <param name="audioThumbImageParam">缩略图参数</param>
        /// <param name="thumbImageTaskCompleted">回调方法</param>
        public AudioThumbImageTask(AudioThumbImageParam audioThumbImageParam,
            Action<AudioThumbImageData> thumbImageTaskCompleted)
        {
            TrackItemModelId = audioThumbImageParam.Id;
            _completedAction = thumbImageTaskCompleted;
            _isReverse = audioThumbImageParam.IsReverse;
            _sourceSpeed = audioThumbImageParam.SourceSpeed;
            _framePerUnit = audioThumbImageParam.FramePerUnit;
            _sourceFilePath = audioThumbImageParam.SourceFilePath;
            _displayStartFrameIndex = audioThumbImageParam.DisplayStartFrameIndex;
            _displayEndFrameIndex = audioThumbImageParam.DisplayEndFrameIndex;
        }

        /// <summary>
        /// The manager passes this same source to its QueueTask, and Dispose cancels it and sets it
        /// to null.
        /// </summary>
        public CancellationTokenSource TokenSource { get; private set; } = new CancellationTokenSource();
        public string AudioImageCacheDir { get; set; } = PathUtils.AudioImageCachePath;
        public string AudioCacheDir { get; set; } = PathUtils.AudioCachePath;
        /// <summary>
        /// Set from the parameter's Id and used by the manager as the queue key.
        /// </summary>
        public string TrackItemModelId { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        /// <value>
        /// The state of the task.
        /// </value>
        public ThumbImageTaskState TaskState { get; set; }

        /// <summary>
        /// Releases the specified dispose.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose returns here because the first one set TokenSource to null.
            if (TokenSource == null) return;

            TokenSource.Cancel();
            TokenSource = null;
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public void Run()
        {
            // Run reads TokenSource.Token, so it must be called before Dispose sets the source to
            // null; the token reaches DoWork boxed as an object.
            DoWork(TokenSource.Token);
        }

        /// <summary>
        /// 处理数据task逻辑
        /// Dos the work.
        /// </summary>
        /// <param name="token">The token.</param>
        private void DoWork(object token)
        {
            // Any exception, including one thrown by the callback, is logged and leaves the task
            // Cancelled.
            try
            {
                #region 1记载音频数据文件

                if (!Directory.Exists(AudioCacheDir))
                {
                    Directory.CreateDirectory(AudioCacheDir);
                }

                if (!Directory.Exists(AudioImageCacheDir))
                {
                    Directory.CreateDirectory(AudioImageCacheDir);
                }

                TaskState = ThumbImageTaskState.Running;
                // The data file name is derived from an MD5 string of the source path, so every
                // clip of the same source shares one cache file.
                var audioDataFile = Path.Combine(AudioCacheDir, MD5Utl.GetMD5String(_sourceFilePath) + ".txt");
                // When the service reports failure, the task returns without calling back and
                // TaskState stays Running.
                if (!_fileOperation.GetAudioImageData(_sourceFilePath, audioDataFile))
                {
                    return;
                }

                // This also covers a service that reports success but writes no file.
                if (!File.Exists(audioDataFile))
                {
                    Logger?.Log(LogType.Error, $"Create Audio image fail.{audioDataFile} not exists.");
                    return;
                }

                #endregion

                // Ticks are null if parsing failed; the callback still fires with a null result,
                // which AudioImageCache drops.
                var audioVisualTicks = GetAudioVisualTicks(audioDataFile);
                _completedAction?.Invoke(audioVisualTicks == null
                    ? null
                    : new AudioThumbImageData {AudioVisualTicks = audioVisualTicks});

                // Cancellation is checked only after the callback, so a cancelled task has still
                // delivered its data; only TaskState records the cancel.
                if (token is CancellationToken && ((CancellationToken) token).IsCancellationRequested)
                {
                    TaskState = ThumbImageTaskState.Cancelled;
                    return;
                }

                TaskState = ThumbImageTaskState.Completed;
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "thumb image task do work", ex);
                TaskState = ThumbImageTaskState.Cancelled;
            }
        }

        /// <summary>
        /// 从文件中获取音频数据，转换成音频点显示
        /// 此方法不考虑使用自定义音频数据（如音频图片显示使用的数据）
        /// </summary>
        /// <param name="audioDataFile">The audio data file.</param>
        /// <returns></returns>
        private IList<AudioVisualTickModel> GetAudioVisualTicks(string audioDataFile)
        {
            // Any failure here, such as int.Parse on a blank or non-numeric line, yields null,
            // whereas a missing or empty file yields an empty list.
            try
            {
                var audioVisualTicks = new List<AudioVisualTickModel>();
                var displayStartFrameIndex = _displayStartFrameIndex;
                // The read range runs 20 frames past the display end; with start 100 and end 200
                // the count at the next step is 220 - 100 + 1 = 121.
                var displayEndFrameIndex = _displayEndFrameIndex + 20;
                if (!File.Exists(audioDataFile)) return audioVisualTicks;

                var audioData = File.ReadAllLines(audioDataFile);
                if (audioData.Length == 0) return audioVisualTicks;
                var numAudioData = audioData.Select(int.Parse).ToList();
                // A negative start is clamped to 0 for forward reading.
                if (displayStartFrameIndex < 0) displayStartFrameIndex = 0;

                var displayFrameIndexCount = displayEndFrameIndex - displayStartFrameIndex + 1;
                var frameIndex = displayStartFrameIndex;
                // 每单位时间代表长度
                var unitInterval = 1 / _framePerUnit;
                // The maximum is taken over the whole file, not only the displayed range, and is
                // stored in every tick as MaxValue.
                var audioDataMaxValue = audioData.Select(int.Parse).Max();
                if (_isReverse)
                {
                    // Reverse mode walks backward from one before the unextended display end; the
                    // warning compares the first scaled index with the file length.
                    frameIndex = _displayEndFrameIndex - 1;
                    if ((int)Math.Floor(frameIndex * _sourceSpeed) > audioData.Length - 1)
                        Logger.Log(LogType.Warning,
                            $"clip with audio reversed length bigger than audio data length");
                }

                var tempDictionary = new Dictionary<int, AudioVisualTickModel>();
                for (var i = 0; i < displayFrameIndexCount; i++)
                {
                    // For example, with speed 2 and frameIndex 100, i = 3 reads line floor(103 ×
                    // 2) = 206; in reverse, with frameIndex 199, it reads floor(196 × 2) = 392.
                    var dataIndex = _isReverse
                        ? (int)Math.Floor((frameIndex - i) * _sourceSpeed)
                        : (int)Math.Floor((frameIndex + i) * _sourceSpeed);
                    // 小于0，停止
                    if (dataIndex < 0) break;
                    // 超出音频长度的跳过
                    if (dataIndex >= numAudioData.Count) continue;
                    // 小于音频时间长度，取出对应位置的值
                    var currentValue = numAudioData[dataIndex];
                    // With FramePerUnit 4, i = 0 to 3 all map to column 0, so one column gathers
                    // several frames.
                    var canvasLeft = (int)(i * unitInterval);
                    if (tempDictionary.TryGetValue(canvasLeft, out var audioVisualTickViewModel))
                    {
                        // The comparison is strict, so on a tie the column keeps the first frame
                        // it saw.
                        if (currentValue > audioVisualTickViewModel.CurrentValue)
                        {
                            audioVisualTickViewModel.CurrentValue = currentValue;
                            audioVisualTickViewModel.FrameIndex = dataIndex;
                        }
                    }
                    else
                    {
                        tempDictionary[canvasLeft] = new AudioVisualTickModel
                        {
                            FrameIndex = dataIndex,
                            CanvasLeft = canvasLeft,
                            CurrentValue = currentValue,
                            MaxValue = audioDataMaxValue
                        };
                    }
                }

                // Columns are ordered by CanvasLeft before gap filling, which relies on that
                // order.
                audioVisualTicks = AutoCompleteAudioVisualTicks(tempDictionary.OrderBy(s => s.Key)
                    .Select(s => s.Value).ToList()).ToList();
                return audioVisualTicks;
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "get audio ticks error.", ex);
                return null;
            }
        }

        /// <summary>
        /// 补足span之间错位差距
        /// </summary>
        /// <param name="audioVisualTicks">The audio visual ticks.</param>
        /// <returns></returns>
        private IList<AudioVisualTickModel> AutoCompleteAudioVisualTicks(IList<AudioVisualTickModel> audioVisualTicks)
        {
            // An empty input gives an empty result.
            var result = new List<AudioVisualTickModel>();
            if (audioVisualTicks.Count == 0) return result;
            // The sorted copy supplies only the count; the loop indexes the input list, which the
            // caller has already ordered by CanvasLeft.
            var visualTickViewModels = audioVisualTicks.OrderBy(s => s.CanvasLeft).ToList();
            result.Add(audioVisualTicks[0]);

            for (var i = 1; i < visualTickViewModels.Count; i++)
            {
                var preTick = audioVisualTicks[i - 1];
                var currentTick = audioVisualTicks[i];
                result.Add(currentTick);
                var diff = Math.Abs(preTick.CanvasLeft - currentTick.CanvasLeft);
                // 补充数据
                if (diff > preTick.Width)
                {
                    // For example, a tick at column 0 with value 10 and the next at column 4 with
                    // value 30 give diff 4 and step 5, so fill ticks at columns 1, 2 and 3 get 15,
                    // 20 and 25.
                    var tickLength = (currentTick.CurrentValue - preTick.CurrentValue) / diff;
                    for (var j = 1; j < diff; j++)
                    {
                        // Fill ticks copy FrameIndex, MaxValue and Width from the previous tick.
                        var fillTick = new AudioVisualTickModel
                        {
                            FrameIndex = preTick.FrameIndex,
                            CanvasLeft = preTick.CanvasLeft + j,
                            CurrentValue = preTick.CurrentValue + (int)(j * tickLength),
                            MaxValue = preTick.MaxValue,
                            Width = preTick.Width
                        };
                        // Fill ticks are appended after the current tick, so the result lists each
                        // real tick before the fills that lie to its left.
                        result.Add(fillTick);
                    }
                }
            }

            return result;
        }
    }
}
