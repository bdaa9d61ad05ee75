using SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System.Collections.Generic;
using SelneTro.Models;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 调色滤镜轨道服务接口
    /// </summary>
    /// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.FilterTrackItemModel}" />
    public interface IFilterTrackItemService : ITrackItemBaseService<FilterTrackItemModel>
    {
        /// <summary>
        /// 新增轨道元素
        /// </summary>
        /// <param name="batchAddEffectTrackItemDto">新增轨道元素传输对象</param>
        void BatchAdd(BatchAddFilterTrackItemDto batchAddEffectTrackItemDto);

        /// <summary>
        /// 裁剪轨道元素
        /// </summary>
        /// <param name="videoTrackItemTrimDto">裁剪轨道元素传输对象</param>
        void Trim(TrimFilterTrackItemDto videoTrackItemTrimDto);

        /// <summary>
        /// 移动轨道元素
        /// </summary>
        /// <param name="moveEffectTrackItemDto">移动轨道元素传输对象</param>
        void Move(MoveFilterTrackItemDto moveEffectTrackItemDto);

        /// <summary>
        /// 滤镜素材库素材拖拽添加
        /// </summary>
        /// <param name="dragAddEffectTrackItemDto">The drag add effect track item dto.</param>
        void DragAdd(DragAddFilterTrackItemDto dragAddEffectTrackItemDto);

        /// <summary>
        /// 应用到所有选中轨道项（目前与覆盖原本的特效系统一致）
        /// </summary>
        /// <param name="clipIdList">The clip identifier list.</param>
        /// <param name="materialModel">The material model.</param>
        void ApplyToSelected(IList<string> clipIdList, MaterialModel materialModel);

        /// <summary>
        /// 应用到整体视频
        /// </summary>
        /// <param name="materialModel"></param>
        void ApplyToAll(MaterialModel materialModel);
    }
}
