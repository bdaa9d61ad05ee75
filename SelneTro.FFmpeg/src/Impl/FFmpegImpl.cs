/*
 * Implements IFFmpeg by running the ffmpeg tool through MediaProbe. The two frame-to-image methods
 * differ only in their scale filter and share Snap. Snap probes the file, clamps the seek time to
 * the media's length and checks that an image was written. GetVideoInfo returns the probed display
 * size, and RunCommand runs arbitrary arguments, logging the exit code.
 */
using SelneTro.Communication.ITF;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace SelneTro.FFmpeg.Impl
{
    /// <summary>
    /// <see cref="IFFmpeg"/> over the ffmpeg and ffprobe executables.
    /// </summary>
    public class FFmpegImpl : IFFmpeg
    {
        private readonly ILog _logger;

        /// <param name="logger">logger</param>
        /// <param name="pcContainer">engine link (frames are read by ffmpeg itself)</param>
        public FFmpegImpl(ILog logger, IPCContainer pcContainer)
        {
            _logger = logger;
        }

        #region IFFmpeg
        public bool FrameToImage(string file, int frame, string outFile, double width, double height)
        {
            // Both sides positive scales to exactly that size, possibly stretching. Otherwise no
            // filter is added and the source size is kept.
            var scale = width > 0 && height > 0 ? $"-vf scale={(int)width}:{(int)height}" : "";
            return Snap(file, frame, outFile, scale);
        }

        public bool VideoFrameToImage(string file, int frame, string outFile, int width, int height)
        {
            // force_original_aspect_ratio=decrease shrinks the result to fit inside the box while
            // keeping the aspect ratio.
            var scale = width > 0 && height > 0 ? $"-vf scale={width}:{height}:force_original_aspect_ratio=decrease" : "";
            return Snap(file, frame, outFile, scale);
        }

        public VideoInfo GetVideoInfo(string file)
        {
            var probe = MediaProbe.Probe(file);
            if (probe == null || !probe.HasVideo)
            {
                _logger?.Log(LogType.Warn, $"no video in {file}.");
                return null;
            }
            return new VideoInfo { DispWidth = probe.DisplayWidth, DispHeight = probe.DisplayHeight };
        }

        public void RunCommand(string arguments, Action<object, DataReceivedEventArgs> output)
        {
            try
            {
                // -y overwrites existing outputs without prompting, which would otherwise wait for
                // input. The exit code is only logged.
                var code = MediaProbe.Run("ffmpeg", "-y -hide_banner " + arguments, out _, (s, e) => output?.Invoke(s, e));
                _logger?.Log(code == 0 ? LogType.Info : LogType.Error, $"ffmpeg {arguments} exit {code}.");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller gets no signal beyond what the
                // output handler saw.
                _logger?.Log(LogType.Error, $"ffmpeg {arguments} failed.", ex);
            }
        }
        #endregion

        /// <summary>
        /// Writes one frame (a timeline frame number) to an image.
        /// </summary>
        private bool Snap(string file, int frame, string outFile, string scale)
        {
            try
            {
                var probe = MediaProbe.Probe(file);
                // Files without video, a missing probe or no output path return false without
                // running ffmpeg.
                if (probe == null || !probe.HasVideo || string.IsNullOrEmpty(outFile))
                {
                    return false;
                }
                var dir = Path.GetDirectoryName(Path.GetFullPath(outFile));
                // ffmpeg does not create missing folders, so the output folder is created first.
                Directory.CreateDirectory(dir);
                // A picture is read at 0. A video frame number becomes seconds at the project
                // frame rate, with negative frames treated as 0.
                var seconds = probe.IsPicture ? 0 : Math.Max(0, frame) / MediaProbe.ProjectFps;
                // Capped at one frame before the end, so a frame past the end still yields the
                // last frame rather than no image. Invariant "0.###" keeps a '.' separator
                // whatever the culture.
                var seek = Math.Min(seconds, Math.Max(0, probe.Duration - 1 / MediaProbe.ProjectFps))
                    .ToString("0.###", CultureInfo.InvariantCulture);
                // -ss before -i seeks in the input, and -frames:v 1 writes a single frame.
                var code = MediaProbe.Run("ffmpeg", $"-y -v error -ss {seek} -i \"{file}\" -frames:v 1 {scale} \"{outFile}\"", out _);
                // Success needs both a zero exit code and the image on disk.
                return code == 0 && File.Exists(outFile);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"frame {frame} of {file} to image failed.", ex);
                return false;
            }
        }
    }
}
