using SelneTro.StoryTimelinePT.Dtos.TrackItem.Element;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 贴纸轨道元素服务
    /// </summary>
    /// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.ElementTrackItemModel}" />
    public interface IElementTrackItemService : ITrackItemBaseService<ElementTrackItemModel>
    {
        /// <summary>
        /// 新增轨道元素
        /// </summary>
        /// <param name="batchAddElementTrackItemDto">新增轨道元素传输对象</param>
        void BatchAdd(BatchAddElementTrackItemDto batchAddElementTrackItemDto);

        /// <summary>
        /// 裁剪轨道元素
        /// </summary>
        /// <param name="videoTrackItemTrimDto">裁剪轨道元素传输对象</param>
        void Trim(TrimElementTrackItemDto videoTrackItemTrimDto);

        /// <summary>
        /// 移动轨道元素
        /// </summary>
        /// <param name="moveElementTrackItemDto">移动轨道元素传输对象</param>
        void Move(MoveElementTrackItemDto moveElementTrackItemDto);

        /// <summary>
        /// 拖拽添加
        /// </summary>
        /// <param name="dragAddElementTrackItemDto"></param>
        void DragAdd(DragAddElementTrackItemDto dragAddElementTrackItemDto);
    }
}
