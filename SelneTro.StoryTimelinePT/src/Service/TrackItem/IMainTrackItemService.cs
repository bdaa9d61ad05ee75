using SelneTro.StoryTimelinePT.Dtos.TrackItem.Video;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 主轨道元素服务
    /// </summary>
    /// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.TrackItemBaseModel}" />
    public interface IMainTrackItemService : ITrackItemBaseService<TrackItemBaseModel>
    {
        /// <summary>
        /// 主轨道裁剪视频轨道元素
        /// </summary>
        /// <param name="videoTrackItemTrimDto">修剪视频轨道元素实体</param>
        void Trim(TrimVideoTrackItemDto videoTrackItemTrimDto);
        
        /// <summary>
        /// 主轨道移动视频轨道元素
        /// </summary>
        /// <param name="moveVideoTrackItemDto">移动视频轨道元素实体</param>
        void Move(MoveVideoTrackItemDto moveVideoTrackItemDto);
        
    }
}
