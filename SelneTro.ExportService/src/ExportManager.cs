/*
 * Supplies the export settings and drives an export on the engine behind an EPort. Load gives a
 * fresh copy of the configured or built-in settings, and ExportConfig fits each size to the aspect
 * ratio. SetExportEvent must register the callbacks before ExportAsync. ExportAsync sends an
 * "Export" command, then polls "ExportStatus" every PollInterval, feeding percentage and elapsed
 * time to the callbacks. It ends with error-then-complete, or with complete(false) after
 * CancelExport. Only the newest export's cancel source is kept in _cancel.
 */
using Newtonsoft.Json;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.Config.ITF;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.ExportService
{
    /// <summary>
    /// Export settings and the export itself, which the engine renders on the player's port while
    /// this class polls its progress.
    /// </summary>
    public class ExportManager
    {
        #region 字段
        /// <summary>
        /// Milliseconds between status polls, and the longest wait before a cancel takes effect.
        /// </summary>
        private const int PollInterval = 500;
        /// <summary>
        /// Extensions ConverImage passes through unchanged; they are compared in lower case.
        /// </summary>
        private static readonly string[] EngineImageTypes = { ".png", ".jpg", ".jpeg", ".bmp" };

        private readonly ILog _logger;
        private readonly IPCContainer _container;
        private readonly IReadonlyConfig _config;
        private readonly IFFmpeg _ffmpeg;
        private Action<bool> _exportComplete;
        private Action<string> _exportError;
        private Action<double> _exportPercentage;
        private Action<string> _exportTakeTime;
        /// <summary>
        /// Source of the most recent ExportAsync call; starting another export replaces it.
        /// </summary>
        private CancellationTokenSource _cancel;
        #endregion

        #region 构造
        public ExportManager()
        {
            // Services are resolved once from the running application, so Application.Current must
            // exist when this is constructed.
            _logger = Application.Current.GetService<ILog>();
            _container = Application.Current.GetService<IPCContainer>();
            _config = Application.Current.GetService<IReadonlyConfig>();
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
        }
        #endregion

        #region 配置
        /// <summary>
        /// Replaces any earlier callbacks, so only the latest caller hears about later exports.
        /// </summary>
        public void SetExportEvent(Action<bool> exportComplete, Action<string> exportErrorAction, Action<double> exportPercentageAction, Action<string> exportTakeTimeAction)
        {
            _exportComplete = exportComplete;
            _exportError = exportErrorAction;
            _exportPercentage = exportPercentageAction;
            _exportTakeTime = exportTakeTimeAction;
        }

        /// <summary>
        /// The settings with every size fitted to the aspect ratio: the size's height is the short
        /// side.
        /// </summary>
        public ExportConfig ExportConfig(AspectRatioModel aspectRatio)
        {
            var config = Load();
            // Missing or non-positive ratio parts fall back to 16:9.
            var ratio = aspectRatio != null && aspectRatio.RatioX > 0 && aspectRatio.RatioY > 0 ? (double)aspectRatio.RatioX / aspectRatio.RatioY : 16.0 / 9;
            foreach (var item in config.PlatformTypes.SelectMany(p => p.TypeItems))
            {
                // The built-in sizes have width 0, so their height is the short side. A configured
                // size with both values uses the smaller one.
                var shortSide = item.Width > 0 ? Math.Min(item.Width, item.Height) : item.Height;
                // For 16:9 and height 720: width = Even(1280) = 1280, height 720. For 9:16: width
                // 720, height = Even(720 / 0.5625) = 1280.
                item.Width = ratio >= 1 ? Even(shortSide * ratio) : shortSide;
                item.Height = ratio >= 1 ? shortSide : Even(shortSide / ratio);
            }
            return config;
        }

        /// <summary>
        /// Reads the settings again on each call, so the export payload picks up the current frame
        /// rate.
        /// </summary>
        public double GetDefauleFrameRate()
        {
            return Load().FrameRate;
        }

        public List<ExportConfigVideoDecoder> GetPlatformVideoDecoder(ExportConfigPlatformType platformType)
        {
            return platformType?.VideoDecoders ?? new List<ExportConfigVideoDecoder>();
        }

        /// <summary>
        /// Estimated file size in MB of <paramref name="duration"/> ("hh:mm:ss" or seconds).
        /// </summary>
        public double CalcExportSize(TypeItem platFormTypeItem, string duration)
        {
            if (platFormTypeItem == null)
            {
                return 0;
            }
            // The duration is read as invariant seconds first, then as a TimeSpan. Anything
            // unparsable counts as 0 seconds, giving a size of 0.
            double seconds = double.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value
                : TimeSpan.TryParse(duration, CultureInfo.InvariantCulture, out var time) ? time.TotalSeconds : 0;
            var kbps = platFormTypeItem.VideoBitrate + (Load().AudioDecoders.FirstOrDefault()?.Bitrate ?? 0);
            // For example, 720P at 5000 kbit/s plus 192 kbit/s of audio for 60 seconds: 5192 × 60
            // / 8 / 1024 = 38.03 MB.
            return Math.Round(kbps * seconds / 8 / 1024, 2);
        }
        #endregion

        #region 导出
        /// <summary>
        /// Renders the project of <paramref name="ePort"/> to <paramref name="savePath"/>; progress,
        /// time taken, errors and the end go to the export events.
        /// </summary>
        public async Task ExportAsync(string savePath, ExportConfigPlatformType platformType, TypeItem platFormTypeItem, ExportConfigAudioDecoder audioDecoder, ExportConfigDecoderItem videoDecoderItem, double exportSize, string exportDuration, bool isTemplateExport, bool isVideo, EPort ePort, AspectRatioModel aspectRatio, bool isTrimAudio)
        {
            // The loop checks its own local copy, so a later export that replaces _cancel does not
            // stop this one.
            var cancel = _cancel = new CancellationTokenSource();
            var watch = Stopwatch.StartNew();
            int trimFrames = 0;
            if (isTrimAudio)
            {
                // trimFrames stays 0 when trimming is off or the engine reports no total.
                CanTrimAudio(ePort, out trimFrames);
            }
            _logger?.Log(LogType.Info, $"export {savePath} {platFormTypeItem?.Width}x{platFormTypeItem?.Height} ratio {aspectRatio?.RatioX}:{aspectRatio?.RatioY} duration {exportDuration} about {exportSize} MB.");
            var content = new
            {
                File = savePath,
                platformType?.Format,
                platFormTypeItem?.Width,
                platFormTypeItem?.Height,
                platFormTypeItem?.VideoBitrate,
                VideoCodec = videoDecoderItem?.Codec,
                AudioCodec = audioDecoder?.Codec,
                AudioBitrate = audioDecoder?.Bitrate,
                audioDecoder?.SampleRate,
                FrameRate = GetDefauleFrameRate(),
                IsVideo = isVideo,
                IsTemplate = isTemplateExport,
                TrimAudioFrames = trimFrames
            };
            // Send blocks, so it runs on the thread pool. A refused or empty answer reports an
            // error and then complete(false).
            if (!Ok(await Task.Run(() => Send(ePort, "Export", content))))
            {
                Finish("export did not start.");
                return;
            }
            while (true)
            {
                // The wait comes before the cancel check and the status query, so the first
                // progress arrives after one interval.
                await Task.Delay(PollInterval);
                // A cancel tells the engine to stop and reports complete(false) without any error
                // event.
                if (cancel.IsCancellationRequested)
                {
                    Send(ePort, "ExportCancel");
                    _exportComplete?.Invoke(false);
                    return;
                }
                var answer = await Task.Run(() => Send(ePort, "ExportStatus"));
                // Empty or "false" answers become null and are treated as the engine no longer
                // responding.
                var state = Ok(answer) ? JsonConvert.DeserializeObject<ExportState>(answer) : null;
                if (state == null)
                {
                    Finish("the engine stopped answering.");
                    return;
                }
                _exportPercentage?.Invoke(state.Percent);
                // Elapsed time is measured from the start of ExportAsync, including the audio
                // length query and the start command.
                _exportTakeTime?.Invoke(watch.Elapsed.ToString(@"hh\:mm\:ss"));
                if (state.Done)
                {
                    // A finished status with an empty error counts as success.
                    Finish(state.Error);
                    return;
                }
            }
        }

        public void CancelExport()
        {
            // Does nothing before the first export; otherwise it flags the latest export's loop.
            _cancel?.Cancel();
        }

        /// <summary>
        /// Lets the player render again after an export.
        /// </summary>
        public bool StartConsumer(EPort ePort)
        {
            return Ok(Send(ePort, "StartConsumer"));
        }

        /// <summary>
        /// Stops the player rendering while an export is set up.
        /// </summary>
        public bool StopConsumer(EPort ePort)
        {
            return Ok(Send(ePort, "StopConsumer"));
        }

        /// <summary>
        /// Audio can be cut to the project length; <paramref name="maxTime"/> is that length in
        /// frames.
        /// </summary>
        public bool CanTrimAudio(EPort ePort, out int maxTime)
        {
            var answer = Send(ePort, "GetStatus");
            // For example, a total of 250 gives 251 frames. No usable answer gives 0 and returns
            // false.
            var total = Ok(answer) ? JsonConvert.DeserializeObject<ExportState>(answer)?.Total ?? 0 : 0;
            maxTime = total > 0 ? total + 1 : 0;
            return maxTime > 0;
        }

        /// <summary>
        /// A picture the engine reads: the file itself, or a png made from it.
        /// </summary>
        public string ConverImage(MaterialModel material)
        {
            var source = material?.SourceFileAddress;
            // Files with no extension get "" and also go through conversion.
            if (string.IsNullOrEmpty(source) || EngineImageTypes.Contains(Path.GetExtension(source).ToLowerInvariant()))
            {
                return source;
            }
            // The png is named after the material's ID, or the source name when there is no ID.
            // The same ID therefore reuses one file.
            var target = Path.Combine(Path.GetTempPath(), "SelneTro", "Image", (material.ID ?? Path.GetFileNameWithoutExtension(source)) + ".png");
            // An existing png is reused as is. Otherwise frame 0 is written at original size, and
            // if that fails the source path is returned.
            return File.Exists(target) || _ffmpeg.FrameToImage(source, 0, target, 0, 0) ? target : source;
        }
        #endregion

        #region 私有
        private string Send(EPort ePort, string action, object content = null)
        {
            return _container.Send(ePort, _container.BuildCommand(action, content, true));
        }

        private static bool Ok(string answer)
        {
            // The engine answers "false" when it refuses, so that text and an empty answer both
            // count as failure.
            return !string.IsNullOrEmpty(answer) && answer != "false";
        }

        private void Finish(string error)
        {
            // The error goes out before completion, so the listener can show it before reacting to
            // the end.
            if (!string.IsNullOrEmpty(error))
            {
                _logger?.Log(LogType.Error, "export failed: " + error);
                _exportError?.Invoke(error);
            }
            _exportComplete?.Invoke(string.IsNullOrEmpty(error));
        }

        private static int Even(double value)
        {
            // Rounds to the nearest even number: 853.33 becomes 426.67 halves, rounds to 427,
            // giving 854. Even sizes suit common video encoders.
            return (int)Math.Round(value / 2) * 2;
        }

        /// <summary>
        /// A copy of the install folder's settings, else the built-in ones.
        /// </summary>
        private ExportConfig Load()
        {
            var config = _config?.Get<ExportConfig>();
            if (config != null)
            {
                // ExportConfig rewrites the widths and heights of what Load returns. The JSON
                // round trip gives it new objects, so those edits don't reach the object from the
                // config service.
                return JsonConvert.DeserializeObject<ExportConfig>(JsonConvert.SerializeObject(config));
            }
            var h264 = new ExportConfigVideoDecoder { Name = "H.264" };
            h264.Items.Add(new ExportConfigDecoderItem { Name = "H.264", Codec = "libx264" });
            var mp4 = new ExportConfigPlatformType { Name = "MP4", Format = "mp4" };
            mp4.VideoDecoders.Add(h264);
            // Width is left 0 here; ExportConfig derives it from the aspect ratio.
            mp4.TypeItems.Add(new TypeItem { Name = "480P", Height = 480, VideoBitrate = 2500 });
            mp4.TypeItems.Add(new TypeItem { Name = "720P", Height = 720, VideoBitrate = 5000 });
            mp4.TypeItems.Add(new TypeItem { Name = "1080P", Height = 1080, VideoBitrate = 8000 });
            var defaults = new ExportConfig();
            defaults.PlatformTypes.Add(mp4);
            defaults.AudioDecoders.Add(new ExportConfigAudioDecoder { Name = "AAC", Codec = "aac", Bitrate = 192, SampleRate = 48000 });
            return defaults;
        }

        /// <summary>
        /// Export status answer of the engine.
        /// </summary>
        private class ExportState
        {
            /// <summary>
            /// Lower-case JSON names of the engine's status answer. Total is read only by
            /// CanTrimAudio.
            /// </summary>
            [JsonProperty("percent")]
            public double Percent { get; set; }

            [JsonProperty("done")]
            public bool Done { get; set; }

            [JsonProperty("error")]
            public string Error { get; set; }

            [JsonProperty("total")]
            public int Total { get; set; }
        }
        #endregion
    }
}
