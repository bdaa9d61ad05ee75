using System.Collections.Generic;
using SelneTro.StoryTimelinePT.Dtos.TrackItem.Common;

namespace SelneTro.StoryTimelinePT.Service.TrackItem
{
    /// <summary>
    /// 公共类轨道元素服务
    /// </summary>
    public interface ICommonTrackItemService
    {

        /// <summary>
        /// 通知选中
        /// </summary>
        /// <param name="trackItemSelectedNotifyDtos"></param>
        void NotifySelected(IList<TrackItemSelectedNotifyDto> trackItemSelectedNotifyDtos);

        /// <summary>
        /// 属性面板编辑通知轨道元素
        /// </summary>
        void NotifySelectedPropertyEdit();
    }
}
