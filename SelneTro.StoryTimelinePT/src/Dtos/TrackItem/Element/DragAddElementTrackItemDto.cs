/*
 * Carries a drag-and-drop request to add element materials to a given track at a begin time,
 * mapped field by field onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Element
{
    public class DragAddElementTrackItemDto
    {
        /// <summary>
        /// 素材路径
        /// </summary>
        public List<MaterialModel> Materials { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// 当前元素的开始时间
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>
        /// 当次批量操作中选中的clip
        /// </summary>
        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// Unlike the batch element request, this sets TrackId. The Materials list and the id array
        /// are assigned by reference, so later changes to them show in the entity.
        /// </summary>
        public MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new MaterialAddEntity()
            {
                TrackId = TrackId,
                BeginTime = BeginTime,
                Materials = Materials,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
