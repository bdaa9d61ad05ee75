using System.Collections.Generic;
using System.Windows;
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.Track;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.StoryTimelinePT.Service.Track
{
    /// <summary>
    /// 素材添加服务接口
    /// </summary>
    public interface IMaterialAddService
    {
        /// <summary>
        /// 拖拽添加
        /// </summary>
        /// <param name="beginFrameIndex">开始时间</param>
        /// <param name="materialModelList">素材列表</param>
        /// <param name="materialTrackModel">素材轨道</param>
        /// <param name="selectedTrackItemsIds">选中的轨道元素列表</param>
        /// <param name="e">拖拽事件</param>
        /// <param name="transitionType">转场类型</param>
        void DragAdd(int beginFrameIndex, List<MaterialModel> materialModelList, MaterialTrackModel materialTrackModel,
            string[] selectedTrackItemsIds, DragEventArgs e, TransitionType transitionType = TransitionType.None);
    }
}
