using SelneTro.StoryTimelinePT.Models.Track;

namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 音频轨道服务
    /// </summary>
    public interface IAudioTrackService : ITrackBaseService<AudioTrackModel>
    {
        /// <summary>
        /// 添加音频轨
        /// </summary>
        /// <returns></returns>
        bool Add();

        /// <summary>
        /// 获取轨道最大数量
        /// </summary>
        /// <returns></returns>
        int GetMaxCount();
    }
}
