/*
 * Carries a drag-and-drop text-add request and copies its materials, track, begin time and
 * selected ids onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Text
{
    public class DragAddTextTrackItemDto
    {
        public List<MaterialModel> Materials { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// 当前媒体剪辑开始播放上一个媒体元素的绝对偏移
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>当次批量操作中选中的clip</summary>
        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// BeginTime is copied as given, with no conversion between frames and time here; lists and
        /// arrays are shared by reference.
        /// </summary>
        public MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new MaterialAddEntity()
            {
                BeginTime = BeginTime,
                TrackId = TrackId,
                Materials = Materials,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
