using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Diagnostics;

namespace SelneTro.FFmpeg.ITF
{
    /// <summary>
    /// Runs the ffmpeg and ffprobe tools.
    /// </summary>
    public interface IFFmpeg
    {
        /// <summary>
        /// Writes timeline frame <paramref name="frame"/> (25 fps) of a video or picture to an image of exactly
        /// width x height (original size when either is 0 or less).
        /// </summary>
        bool FrameToImage(string file, int frame, string outFile, double width, double height);

        /// <summary>
        /// Writes a thumbnail of frame <paramref name="frame"/> fitted into width x height.
        /// </summary>
        bool VideoFrameToImage(string file, int frame, string outFile, int width, int height);

        /// <summary>
        /// Display size of the first video stream (rotation and pixel aspect applied); null when
        /// the file has no video.
        /// </summary>
        VideoInfo GetVideoInfo(string file);

        /// <summary>
        /// Runs ffmpeg with the arguments and waits for it; its output lines go to the handler.
        /// </summary>
        void RunCommand(string arguments, Action<object, DataReceivedEventArgs> output);
    }
}
