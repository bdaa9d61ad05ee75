using System;
using System.Globalization;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Frame counts and their text forms; the timeline runs at <see cref="DefaultFps"/> frames a second.
    /// </summary>
    public static class FrameUtil
    {
        #region Fields
        /// <summary>
        /// Frames per second of the timeline.
        /// </summary>
        public const int DefaultFps = 25;
        #endregion

        #region Methods
        /// <summary>
        /// Material duration text "hh:mm:ss.ff" (ff = hundredths) of a frame count.
        /// </summary>
        public static string ConvertToFrameTimeString(int frames)
        {
            return TimeSpan.FromSeconds(frames / (double)DefaultFps).ToString(@"hh\:mm\:ss\.ff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Frame count of a duration text at the timeline rate.
        /// </summary>
        public static int ConvertToFrame(string duration)
        {
            return ConvertToFrame(duration, DefaultFps);
        }

        /// <summary>
        /// Frame count of a duration text ("hh:mm:ss.ff" or seconds) at <paramref name="fps"/>; 0 when unreadable.
        /// </summary>
        public static int ConvertToFrame(string duration, double fps)
        {
            if (fps <= 0)
            {
                fps = DefaultFps;
            }
            if (TimeSpan.TryParse(duration, CultureInfo.InvariantCulture, out var time))
            {
                return (int)Math.Round(time.TotalSeconds * fps);
            }
            if (double.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                return (int)Math.Round(seconds * fps);
            }
            return 0;
        }

        /// <summary>
        /// Timecode "hh:mm:ss:ff" (ff = frame within the second).
        /// </summary>
        public static string ConvertToFrameString(int frames)
        {
            frames = Math.Max(0, frames);
            var time = TimeSpan.FromSeconds(frames / DefaultFps);
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}:{frames % DefaultFps:00}";
        }

        /// <summary>
        /// Whole-second time "hh:mm:ss" of a frame count.
        /// </summary>
        public static string ConvertToString(int frames)
        {
            var time = TimeSpan.FromSeconds(Math.Max(0, frames) / DefaultFps);
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";
        }
        #endregion
    }
}
