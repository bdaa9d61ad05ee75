/*
 * Describes a batch add of materials to a track at a begin time, and maps it to a
 * MaterialAddEntity.
 */
using System.Collections.Generic;

using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Material
{
    public class BatchAddMaterialTrackItemDto
    {
        public List<SelneTro.Models.MaterialModel> Materials { get; set; }
        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }
        /// <summary>
        /// Sets all four fields: begin time, track id, materials and selected item ids. Unlike the
        /// batch audio request, this one also carries a track id.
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
