using System.Collections.Generic;
using SelneTro.StoryTimelinePT.Models.Track;

namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 时间线编辑器轨道基类服务接口
    /// </summary>
    public interface ITrackBaseService<T> where T : TrackBaseModel
    {
        /// <summary>
        /// 根据id获取轨道实体
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        T GetTrackById(string id);

        /// <summary>
        /// 获取全部轨道实体
        /// </summary>
        /// <returns></returns>
        IList<T> GetAllTracks();

        /// <summary>
        /// 添加轨道
        /// </summary>
        /// <param name="track">轨道实体</param>
        /// <returns></returns>
        bool AddTrack(T track);

        /// <summary>
        /// 更新轨道
        /// </summary>
        /// <param name="track">轨道实体</param>
        /// <returns></returns>
        bool UpdateTrack(T track);

        /// <summary>
        /// 删除轨道
        /// </summary>
        /// <param name="track">轨道实体</param>
        /// <returns></returns>
        bool RemoveTrack(T track);

        /// <summary>
        /// 通过id删除
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        bool DeleteTrackById(string id);
    }
}
