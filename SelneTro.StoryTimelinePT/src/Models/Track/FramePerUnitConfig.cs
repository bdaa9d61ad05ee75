namespace SelneTro.StoryTimelinePT.Models.Track
{
    /// <summary>
    /// One entry per ruler zoom level. FramePerUnit equals the level's frame span divided by
    /// (TimeTickTextDisplayInterval times WidthPerTimeTick).
    /// </summary>
    internal class FramePerUnitConfig
    {
        /// <summary>
        /// 时间刻度文字展示间距
        /// </summary>
        public int TimeTickTextDisplayInterval { get; set; }

        /// <summary>
        /// 单位刻度之间距离
        /// </summary>
        public double WidthPerTimeTick { get; set; }

        /// <summary>
        /// 每单位帧数
        /// </summary>
        public double FramePerUnit { get; set; }
    }
}
