using SelneTro.Common.Utls;

namespace SelneTro.Infrastructure.Helpers
{
    /// <summary>
    /// Frame arithmetic of the timeline: a clip from frame In to frame Out (both included) is
    /// Out - In + 1 frames long.
    /// </summary>
    public static class TimeConverter
    {
        #region Fields
        /// <summary>
        /// Shortest clip the timeline keeps, in frames.
        /// </summary>
        private const int MinFps = 2;
        #endregion

        #region Methods
        /// <summary>
        /// Number of frames from a first to a last frame given as their difference.
        /// </summary>
        public static int GetFPSLength(int frameSpan)
        {
            return frameSpan + 1;
        }

        /// <summary>
        /// Last frame of a clip of <paramref name="length"/> frames starting at 0.
        /// </summary>
        public static int GetOut(int length)
        {
            return length - 1;
        }

        /// <summary>
        /// Shortest clip length in frames.
        /// </summary>
        public static int GetMinFPS()
        {
            return MinFps;
        }

        /// <summary>
        /// Duration text "hh:mm:ss:ff" of a frame count.
        /// </summary>
        public static string ConvertToString(int frames)
        {
            return FrameUtil.ConvertToFrameString(frames);
        }
        #endregion
    }
}
