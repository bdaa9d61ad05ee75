using SelneTro.StoryTimelinePT.Models.Track;

namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 素材轨道服务
    /// </summary>
    public interface IMaterialTrackService : ITrackBaseService<MaterialTrackModel>
    {
        /// <summary>
        /// 添加素材轨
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
