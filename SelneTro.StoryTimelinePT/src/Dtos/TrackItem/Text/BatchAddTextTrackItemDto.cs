/*
 * Carries a batch text-add request and copies its materials, track, begin time and selected ids
 * onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Text
{
    public class BatchAddTextTrackItemDto
    {
        public List<MaterialModel> Materials { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// The Materials list and the id array are shared with the entity by reference, not copied.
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
