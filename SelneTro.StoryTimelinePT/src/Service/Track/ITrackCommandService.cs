using System.Collections.Generic;
using SelneTro.StoryTimelinePT.Dtos.TrackItem;
using SelneTro.StoryTimelinePT.Dtos.Track;

namespace SelneTro.StoryTimelinePT.Service.Track
{

    /// <summary>
    /// 执行类服务
    /// </summary>
    public interface ITrackCommandService
    {
        /// <summary>
        /// 判断是否可以重做
        /// </summary>
        /// <returns></returns>
        bool CanRedo();

        /// <summary>
        /// 重做
        /// </summary>
        void Redo();

        /// <summary>
        /// 判断是否可以撤销
        /// </summary>
        /// <returns></returns>
        bool CanUndo();

        /// <summary>
        /// 撤销
        /// </summary>
        void Undo();

        /// <summary>
        /// 视频裁剪
        /// </summary>
        /// <param name="videoOrImageCropEditDto">数据传输对象</param>
        void Crop(VideoOrImageCropEditDto videoOrImageCropEditDto);


        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="batchDeleteTrackItemDtoList">The batch delete track item dto list.</param>
        void BatchDeleteTrackItem(IList<DeleteTrackItemDto> batchDeleteTrackItemDtoList);

        /// <summary>
        /// 判断是否能删除所有空白轨道
        /// </summary>
        /// <returns></returns>
        bool CanDeleteEmptyTrack();

        /// <summary>
        /// 删除所有空白轨道
        /// </summary>
        /// <param name="selectedTrackItemsIds">选中的轨道元素id列表</param>
        void DeleteEmptyTrack(string[] selectedTrackItemsIds);

        /// <summary>
        /// 删除选中轨道 只允许删除附加视频音轨、HOT画中画轨
        /// </summary>
        /// <param name="trackId"></param>
        void DeleteSelectedTrack(string trackId);

        /// <summary>
        /// 设置轨道的锁
        /// </summary>
        /// <param name="trackId"></param>
        /// <param name="isLocked"></param>
        void LockTrack(string trackId, bool isLocked);

        /// <summary>The check main track can move to sub track.</summary>
        /// <param name="clipId">The clip id.</param>
        /// <param name="startFrameIndex">The start frame index.</param>
        /// <param name="destTrackId">The dest track id.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        bool CheckMainTrackCanMoveToAttachTrack(string clipId, int startFrameIndex, string destTrackId);

        /// <summary>The get slice relational.</summary>
        /// <returns>是否开启切片联动</returns>
        bool GetSliceRelational();

        /// <summary>The set slice relational.</summary>
        /// <param name="val">The val.</param>
        void SetSliceRelational(bool val);
    }
}
