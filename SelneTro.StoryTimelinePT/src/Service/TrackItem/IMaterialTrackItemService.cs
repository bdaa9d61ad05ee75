using SelneTro.StoryTimelinePT.Dtos.TrackItem.Material;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 素材轨道项服务接口
    /// </summary>
    public interface IMaterialTrackItemService
    {
        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="batchAddMaterialTrackItemDto">The batch add material track item dto.</param>
        void BatchAdd(BatchAddMaterialTrackItemDto batchAddMaterialTrackItemDto);

        /// <summary>
        /// Drags the add.
        /// </summary>
        /// <param name="dragAddMaterialTrackItemDto">The drag add material track item dto.</param>
        void DragAdd(DragAddMaterialTrackItemDto dragAddMaterialTrackItemDto);
    }
}
