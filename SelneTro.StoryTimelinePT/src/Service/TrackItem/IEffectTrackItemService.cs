using System.Collections.Generic;
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 特效轨道元素接口服务
    /// </summary>
    /// <seealso cref="SelneTro.StoryTimelinePT.Service.TrackItem.ITrackItemBaseService{SelneTro.StoryTimelinePT.Models.TrackItem.EffectTrackItemModel}" />
    public interface IEffectTrackItemService : ITrackItemBaseService<EffectTrackItemModel>
    {
        /// <summary>
        /// 新增轨道元素
        /// </summary>
        /// <param name="batchAddEffectTrackItemDto">新增轨道元素传输对象</param>
        void BatchAdd(BatchAddEffectTrackItemDto batchAddEffectTrackItemDto);

        /// <summary>
        /// 裁剪轨道元素
        /// </summary>
        /// <param name="videoTrackItemTrimDto">裁剪轨道元素传输对象</param>
        void Trim(SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter.TrimEffectTrackItemDto videoTrackItemTrimDto);

        /// <summary>
        /// 移动轨道元素
        /// </summary>
        /// <param name="moveEffectTrackItemDto">移动轨道元素传输对象</param>
        void Move(MoveEffectTrackItemDto moveEffectTrackItemDto);

        /// <summary>
        /// 当前轨道元素素材库素材拖拽添加
        /// </summary>
        /// <param name="dragAddEffectTrackItemDto"></param>
        void DragAdd(DragAddEffectTrackItemDto dragAddEffectTrackItemDto);

        /// <summary>
        /// 应用到所有选中轨道项（目前与覆盖原本的特效系统一致）
        /// </summary>
        /// <param name="clipIdList">The clip identifier list.</param>
        /// <param name="materialModel">The material model.</param>
        void ApplyToSelected(IList<string> clipIdList, MaterialModel materialModel);
    }
}
