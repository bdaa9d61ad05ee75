/*
 * Carries a batch request to add element materials at a begin time and maps it field by field onto
 * a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Element
{
    public class BatchAddElementTrackItemDto
    {
        /// <summary>
        /// 素材路径
        /// </summary>
        public List<MaterialModel> Materials { get; set; }

        /// <summary>
        /// 当前元素的开始时间
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>
        /// 当次批量操作中选中的clip
        /// </summary>
        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// No track id is set, so the entity's TrackId keeps its default. The Materials list and
        /// the id array are shared with the entity by reference.
        /// </summary>
        public MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new MaterialAddEntity()
            {
                BeginTime = BeginTime,
                Materials = Materials,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
