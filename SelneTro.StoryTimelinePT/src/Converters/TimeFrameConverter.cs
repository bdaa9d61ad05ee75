using System;
using System.Drawing;

namespace SelneTro.StoryTimelinePT.Converters
{
    /// <summary>
    /// Shared conversions between frames, seconds, text and on-screen distance, assuming 25 fps by
    /// default.
    /// </summary>
    public static class TimeFrameConverter
    {
        public const double DefaultUnitSize = 50;

        /// <summary>
        /// Seconds that one unit of distance stands for in the distance conversions.
        /// </summary>
        public readonly static double MinTick = 60;

        public readonly static int Fps = 25;

        public readonly static int MinFps = 3;
        public const int ImageMaxDuration = 750;

        public static int GetMinFps()
        {
            return MinFps;
        }

        /// <summary>
        /// Starting frame 0
        /// converted to complete frames
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        public static int GetFramesFromFrameIndex(int frameIndex)
        {
            // A zero-based index maps to a count, so index 0 is 1 frame.
            return frameIndex + 1;
        }

        public static int GetFrameIndexFromFrames(int frames)
        {
            return frames - 1;
        }


        public static double GetMinTick()
        {
            return MinTick;
        }

        /// <summary>
        /// Pass a unit smaller than 60 seconds to get the number of frames
        /// seconds to frames
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static double ParseSecondsToFrames(double seconds)
        {
            // For example, 2 seconds at 25 fps gives 50 frames.
            return seconds * Fps;
        }

        /// <summary>
        /// Pass a unit smaller than 60 seconds to get the number of frames
        /// seconds to frames
        /// </summary>
        /// <param name="seconds"></param>
        /// <param name="fps"></param>
        /// <returns></returns>
        public static double ParseSecondsToFrames(double seconds, double fps)
        {
            return seconds * fps;
        }

        /// <summary>
        /// Convert frames to seconds
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public static double ParseFramesToSeconds(double frames)
        {
            // For example, 50 frames gives 2 seconds.
            return frames / Fps;
        }

        /// <summary>
        /// Pass in the time, unit and return the unit based on the time in seconds
        /// </summary>
        /// <param name="time"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static double ParseSecondsToDistance(double time, double unit)
        {
            // For example, 120 seconds with unit 50 gives 120/60*50 = 100.
            return time / MinTick * unit;
        }

        /// <summary>
        /// Returns the time in seconds according to the distance and unit passed
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static double ParseDistanceToSeconds(double distance, double unit)
        {
            // The round trip through TimeSpan can lose precision, because FromSeconds rounds to
            // milliseconds.
            return TimeSpan.FromSeconds(distance / unit * MinTick).TotalSeconds;
        }

        public static double ParseOfDpi(double distance)
        {
            // Reads the screen DPI from a desktop Graphics object; it is disposed at once.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Scales to 96 DPI: at 144 DPI a distance of 150 becomes 100.
                return ((distance * 96) / graphics.DpiX);
            }
        }

        /// <summary>
        /// Incoming frames converted to string
        /// </summary>
        /// <param name="frames">incoming frames</param>
        /// <returns>hours, minutes or seconds</returns>
        public static string ParseSecondsToString(double frames)
        {
            // The argument is frames, not seconds; 4500 frames is 180 s, giving "3m".
            var seconds = TimeSpan.FromSeconds(frames / TimeFrameConverter.Fps);
            // Picks the largest unit that reaches 1, rounded to one decimal place, so 5400 s gives
            // "1.5h".
            if (seconds.TotalHours >= 1)
            {
                var hours = Math.Round(seconds.TotalHours, 1);
                return $"{hours}h";
            }
            else if (seconds.TotalMinutes >= 1)
            {
                var minutes = Math.Round(seconds.TotalMinutes, 1);
                return $"{minutes}m";
            }
            else
            {
                var second = Math.Round(seconds.TotalSeconds, 1);
                return $"{second}s";
            }
        }

        /// <summary>
        /// frame time   mm:ss
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public static string ParseFramesToString(int frames)
        {
            // Always uses 25 fps. Minutes are not wrapped at 60, so 61 minutes shows as "61:00".
            var timeSpan = ParseFramesToTimeSpan(frames, Fps);
            int minutes = (int)Math.Floor(timeSpan.TotalMinutes);
            int seconds = timeSpan.Seconds;
            return $"{minutes:00}:{seconds:00}";
        }

        public static TimeSpan ParseFramesToTimeSpan(double frames, double fps = 25d)
        {
            return TimeSpan.FromSeconds(frames / fps);
        }

        /// <summary>
        /// 帧数转换成时:分:秒格式文本显示
        /// </summary>
        /// <param name="frames"></param>
        /// <param name="fps"></param>
        /// <returns></returns>
        public static string ParseFramesByUintToString(double frames, double fps = 25d)
        {
            // Drops part seconds first; the frame count is then taken from the remainder.
            var timeSpan = TimeSpan.FromSeconds(Math.Floor(frames / fps));
            double hour = Math.Floor(timeSpan.TotalHours);
            // For example, 1530 frames at 25 fps is 61 s with remainder 5, giving "00:01:01:05".
            double frame = frames % fps;
            return $"{hour:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}:{frame:00}";
        }
    }
}
