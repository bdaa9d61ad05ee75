/*
 * Carries a drag-and-drop media-add request and copies its materials, track, begin time and
 * selected ids onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Media
{
    public class DragAddMediaTrackItemDto
    {
        public List<MaterialModel> Materials { get; set; }

        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// The Materials list and the id array are shared with the entity by reference, not copied.
        /// </summary>
        public MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new MaterialAddEntity
            {
                BeginTime = BeginTime,
                TrackId = TrackId,
                Materials = Materials,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
