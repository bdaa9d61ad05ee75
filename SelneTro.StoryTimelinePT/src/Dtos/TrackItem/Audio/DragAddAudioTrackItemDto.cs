/*
 * Describes audio materials dropped onto a track at a begin time, and maps them to a
 * MaterialAddEntity.
 */
using System.Collections.Generic;

using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio
{
    public class DragAddAudioTrackItemDto
    {
        public List<SelneTro.Models.MaterialModel> Materials { get; set; }
        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// Unlike the batch audio request, this one sets TrackId. The entity gets the target track
        /// along with the materials, the begin time and the selected item ids.
        /// </summary>
        public SelneTro.Models.OperationFlow.MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new SelneTro.Models.OperationFlow.MaterialAddEntity()
            {
                TrackId = this.TrackId,
                BeginTime = this.BeginTime,
                Materials = this.Materials,
                SelectedTrackItemsIds = this.SelectedTrackItemsIds
            };
        }
    }
}
