using SelneTro.StoryTimelinePT.Models.Track;
using System.Collections.Generic;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Service.Track
{

    /// <summary>
    /// 选择类服务
    /// </summary>
    public interface ISelectionService
    {
        /// <summary>
        /// 获取所有选中的轨道中的元素
        /// </summary>
        /// <returns></returns>
        IList<ISelectable> GetSelected();

        /// <summary>
        /// 选中
        /// 1、单选 取消之前的全部选中
        /// </summary>
        /// <param name="itemSelectable"></param>
        void SingleSelected(ISelectable itemSelectable);

        /// <summary>
        /// 选中
        /// 1、单选 取消之前的全部选中
        /// </summary>
        /// <param name="itemSelectableList"></param>
        void Selected(IList<ISelectable> itemSelectableList);

        /// <summary>
        /// 单选中并通知
        /// </summary>
        /// <param name="itemSelectable"></param>
        void SingleSelectedAndNotify(ISelectable itemSelectable);

        /// <summary>
        /// Single select like SingleSelected, then notifies the property panel.
        /// </summary>
        void SingleSelectedAndPropertyNotify(ISelectable itemSelectable);

        /// <summary>
        /// 选中并通知
        /// </summary>
        /// <param name="itemSelectable"></param>
        void SelectedAndNotify(ISelectable itemSelectable);

        /// <summary>
        /// 选中并通知
        /// </summary>
        /// <param name="itemSelectableList"></param>
        void SelectedAndNotify(IList<ISelectable> itemSelectableList);

        /// <summary>
        /// 范围选中
        /// </summary>
        /// <param name="beginTrackItem"></param>
        /// <param name="endTrackItem"></param>
        void Selected(TrackItemBaseModel beginTrackItem, TrackItemBaseModel endTrackItem);

        /// <summary>
        /// 全部取消选中
        /// </summary>
        /// <param name="itemSelectable"></param>
        void UnSelected(ISelectable itemSelectable);

        /// <summary>
        /// Removes only the given items from the current selection.
        /// </summary>
        void SingleUnSelected(IList<ISelectable> itemSelectableList);

        /// <summary>
        /// 清除选中并更新属性
        /// </summary>
        void ClearSelectedAndNotify();

        /// <summary>
        /// 清除选中
        /// 1、删除轨道项时触发
        /// </summary>
        void ClearSelected();
        
        /// <summary>
        /// Notifies the property panel of the selection; doubClick marks a double-click origin.
        /// </summary>
        void NotifyProperty(bool doubClick=false);
        /// <summary>
        /// Selects every item in the given list at once.
        /// </summary>
        void SelectAll(IList<ISelectable> itemSelectableList);
        
        /// <summary>
        /// 通知播放器选中变更，具体面板显示之类。
        /// </summary>
        void NotifySelected();
    }
}
