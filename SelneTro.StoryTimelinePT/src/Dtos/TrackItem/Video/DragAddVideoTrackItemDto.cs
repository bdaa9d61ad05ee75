/*
 * Describes video materials dropped onto a track at a begin time, and maps them to a
 * MaterialAddEntity.
 */
using System.Collections.Generic;

using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class DragAddVideoTrackItemDto
    {
        public List<SelneTro.Models.MaterialModel> Materials { get; set; }
        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// Copies the begin time, track id, materials and selected item ids into a new entity each
        /// time it is called.
        /// </summary>
        public SelneTro.Models.OperationFlow.MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new SelneTro.Models.OperationFlow.MaterialAddEntity()
            {
                BeginTime = this.BeginTime,
                TrackId = this.TrackId,
                Materials = this.Materials,
                SelectedTrackItemsIds = this.SelectedTrackItemsIds
            };
        }
    }
}
