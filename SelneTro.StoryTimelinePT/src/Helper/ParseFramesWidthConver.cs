/*
 * Converts between pixel widths and frame counts on the timeline with a factor that multiplies a
 * width into frames; a NaN factor is treated as 0.
 */
using System;

namespace SelneTro.StoryTimelinePT.Helper
{
    public class ParseFramesWidthConver
    {
        /// <summary>
        /// 将像素宽度转化为帧数
        /// </summary>
        public static int ParseWidthToFrames(double width, double FramePerUnit)
        {
            double unit = double.IsNaN(FramePerUnit) ? 0 : FramePerUnit;
            // Floor rounds toward negative infinity: width 10.6 with factor 2 gives 21, and width
            // -0.5 with factor 1 gives -1.
            return (int)Math.Floor(width * unit);
        }

        /// <summary>
        /// 将帧数转化为像素宽度
        /// </summary>
        /// <param name="frames">帧数</param>
        public static double ParseFramesToWidth(double frames, double FramePerUnit)
        {
            double unit = FramePerUnit;
            if (double.IsNaN(unit))
            {
                return 0;
            }

            // The inverse of ParseWidthToFrames, without rounding: 30 frames at factor 2 give 15
            // pixels.
            return frames / unit;
        }
    }
}
