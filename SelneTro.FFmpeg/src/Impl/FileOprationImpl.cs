using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.FFmpeg.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SelneTro.FFmpeg.Impl
{
    /// <summary>
    /// <see cref="IFileOpration"/>: file dialogs, media types, and probing of user files by ffprobe.
    /// </summary>
    public class FileOprationImpl : IFileOpration
    {
        #region 字段
        /// <summary>frames a picture lasts when imported (5 s)</summary>
        private const int PictureLength = 125;
        /// <summary>waveform samples per second</summary>
        private const int WaveRate = 8000;
        private const int ThumbWidth = 160;
        private const int ThumbHeight = 90;

        private readonly ILog _logger;
        private readonly IFFmpeg _ffmpeg;
        #endregion

        #region 构造
        /// <param name="logger">logger</param>
        /// <param name="ffmpeg">frame extraction</param>
        /// <param name="pcContainer">engine link (probing runs ffprobe itself)</param>
        public FileOprationImpl(ILog logger, IFFmpeg ffmpeg, IPCContainer pcContainer)
        {
            _logger = logger;
            _ffmpeg = ffmpeg;
        }
        #endregion

        #region 类型
        public List<string> VideoTypeList { get; } = new List<string> { ".mp4", ".mov", ".avi", ".mkv", ".wmv", ".flv", ".webm", ".m4v", ".mpg", ".mpeg", ".ts", ".3gp", ".gif" };

        public List<string> ImageTypeList { get; } = new List<string> { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff", ".webp" };

        public List<string> AudioTypeList { get; } = new List<string> { ".mp3", ".wav", ".aac", ".m4a", ".wma", ".flac", ".ogg" };
        #endregion

        #region 对话框
        public List<string> GetFilesByCommDialog(string filter, bool multiselect)
        {
            using (var dialog = new OpenFileDialog { Filter = filter, Multiselect = multiselect })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames.ToList() : new List<string>();
            }
        }

        public List<string> GetOnlyAudioFiles(bool multiselect)
        {
            var patterns = string.Join(";", AudioTypeList.Select(t => "*" + t));
            return GetFilesByCommDialog($"(Audio)|{patterns}", multiselect);
        }

        public string SaveFileByCommDialog(string initialDirectory, string filter, string title, string defaultName, string defaultExt)
        {
            using (var dialog = new SaveFileDialog
            {
                InitialDirectory = initialDirectory ?? "",
                Filter = filter,
                Title = title ?? "",
                FileName = defaultName ?? "",
                DefaultExt = defaultExt ?? "",
                AddExtension = true
            })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
        #endregion

        #region 媒体
        public PropertiesInfo GetVideoProperties(string filePath, string format, int index)
        {
            return GetProperties(EPort.Ffmpeg, filePath, format);
        }

        /// <summary>
        /// Probes a file; a resource "timewarp:speed:path" gives the lengths at that speed. Null
        /// when the file is not media.
        /// </summary>
        public PropertiesInfo GetProperties(EPort port, string filePath, string format)
        {
            double speed = 1;
            var parts = (filePath ?? "").Split(new[] { ':' }, 3);
            if (parts.Length == 3 && parts[0] == "timewarp" && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && value != 0)
            {
                speed = Math.Abs(value);
                filePath = parts[2];
            }
            return ToProperties(MediaProbe.Probe(filePath), speed, filePath);
        }

        public void GetCurrentPicture(EPort port, string filePath, string imagePath, int frameIndex)
        {
            _ffmpeg.FrameToImage(filePath, frameIndex, imagePath, 0, 0);
        }

        /// <summary>
        /// Imported video or picture: type Local (the template editor's check), category Videos or
        /// Pictures, its sound (BarFile) set when it has any; audio: type AudioResource, category
        /// Music. An imported file is on disk, so it counts as downloaded. Null when the file is not
        /// media.
        /// </summary>
        public MaterialModel GetModelByFileImport(string filePath, ThumbManager thumbManager, int index = 0)
        {
            var probe = MediaProbe.Probe(filePath);
            var info = ToProperties(probe, 1, filePath);
            if (info == null)
            {
                return null;
            }
            var id = Guid.NewGuid().ToString("N");
            var model = new MaterialModel
            {
                ID = id,
                DisplayName = Path.GetFileName(filePath),
                FileName = Path.GetFileName(filePath),
                SourceFileAddress = filePath,
                FileFormat = Path.GetExtension(filePath).TrimStart('.'),
                FileSize = new FileInfo(filePath).Length,
                PreviewPath = filePath,
                SortIndex = index,
                IsDownload = true
            };
            if (info.Video == null)
            {
                model._Type = MaterialType.AudioResource;
                model.Category = MediaType.Music;
                model.FpsLength = info.Audio.Length;
                model.Fps = MediaProbe.ProjectFps;
                model.Duration = info.Audio.Time;
                return model;
            }
            var isPicture = probe.IsPicture || ImageTypeList.Contains(Path.GetExtension(filePath).ToLowerInvariant());
            model._Type = MaterialType.Local;
            model.Category = isPicture ? MediaType.Pictures : MediaType.Videos;
            model.FpsLength = info.Video.Length;
            model.Fps = info.Video.FrameRate;
            model.Duration = info.Video.Time;
            model.Width = info.Video.Width;
            model.Height = info.Video.Height;
            if (info.Audio != null)
            {
                // The file itself holds the sound; the import makes no separate wave file.
                model.BarFile = filePath;
            }
            var thumb = Path.Combine(thumbManager.ThumbPath, id + ".png");
            if (_ffmpeg.VideoFrameToImage(filePath, isPicture ? 0 : info.Video.Length / 2, thumb, ThumbWidth, ThumbHeight))
            {
                model.ThumImagePath = thumb;
            }
            return model;
        }

        public string GetPicturePreviewPath(string filePath, ThumbManager thumbManager, out string thumbFileName)
        {
            var name = Guid.NewGuid().ToString("N");
            var preview = Path.Combine(thumbManager.ThumbPath, name + "_preview.png");
            thumbFileName = Path.Combine(thumbManager.ThumbPath, name + ".png");
            _ffmpeg.VideoFrameToImage(filePath, 0, thumbFileName, ThumbWidth, ThumbHeight);
            return _ffmpeg.FrameToImage(filePath, 0, preview, 0, 0) ? preview : null;
        }

        /// <summary>
        /// Writes one line per project frame: the peak of the mono signal in that frame (0..32767).
        /// </summary>
        public bool GetAudioImageData(string filePath, string dataFile)
        {
            try
            {
                var info = new ProcessStartInfo(MediaProbe.Tool("ffmpeg"), $"-v error -i \"{filePath}\" -vn -ac 1 -ar {WaveRate} -f s16le -")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                var peaks = new List<int>();
                var samplesPerFrame = (int)(WaveRate / MediaProbe.ProjectFps);
                using (var process = Process.Start(info))
                using (var reader = new BinaryReader(process.StandardOutput.BaseStream))
                {
                    int peak = 0, count = 0;
                    var buffer = new byte[2];
                    while (reader.Read(buffer, 0, 2) == 2)
                    {
                        peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(buffer, 0)));
                        if (++count == samplesPerFrame)
                        {
                            peaks.Add(Math.Min(peak, short.MaxValue));
                            peak = count = 0;
                        }
                    }
                    if (count > 0)
                    {
                        peaks.Add(Math.Min(peak, short.MaxValue));
                    }
                    process.WaitForExit();
                    if (process.ExitCode != 0 || peaks.Count == 0)
                    {
                        return false;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dataFile)));
                File.WriteAllLines(dataFile, peaks.Select(p => p.ToString(CultureInfo.InvariantCulture)));
                return true;
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"audio data of {filePath} failed.", ex);
                return false;
            }
        }
        #endregion

        #region 私有
        private PropertiesInfo ToProperties(MediaProbe probe, double speed, string filePath)
        {
            if (probe == null)
            {
                _logger?.Log(LogType.Warn, $"not a media file: {filePath}");
                return null;
            }
            var length = (int)Math.Round(probe.Duration * MediaProbe.ProjectFps / speed);
            var time = MediaProbe.TimeText(probe.Duration / speed);
            var info = new PropertiesInfo();
            if (probe.HasVideo)
            {
                info.Video = new StreamProperties
                {
                    Length = probe.IsPicture ? PictureLength : length,
                    FrameRate = probe.FrameRate,
                    Time = probe.IsPicture ? MediaProbe.TimeText(PictureLength / MediaProbe.ProjectFps) : time,
                    Width = probe.Width,
                    Height = probe.Height
                };
            }
            if (probe.HasAudio)
            {
                info.Audio = new StreamProperties { Length = length, Time = time };
            }
            return info;
        }
        #endregion
    }
}
