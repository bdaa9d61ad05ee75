using SelneTro.Common.Base;
using System.Collections.Generic;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Cache.Audio
{
    /// <summary>
    /// 音频数据缓存类
    /// </summary>
    public class AudioThumbImageData
    {
        /// <summary>
        /// 音频的数据显示点信息集合
        /// </summary>
        /// <value>
        /// The audio ticks.
        /// </value>
        public IList<AudioVisualTickModel> AudioVisualTicks { get; set; }
    }
}
