/*
 * Describes adding a batch of audio materials at a begin time, and maps it to a MaterialAddEntity.
 */
using System.Collections.Generic;

using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio
{
    public class BatchAddAudioTrackItemDto
    {
        public List<SelneTro.Models.MaterialModel> Materials { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedAudioTrackItemsIds { get; set; }
        /// <summary>
        /// SelectedAudioTrackItemsIds goes to the entity's SelectedTrackItemsIds. Unlike the
        /// drag-add audio request, no TrackId is assigned here.
        /// </summary>
        public SelneTro.Models.OperationFlow.MaterialAddEntity ConvertToMaterialAddEntity()
        {
            return new SelneTro.Models.OperationFlow.MaterialAddEntity()
            {
                BeginTime = this.BeginTime,
                Materials = this.Materials,
                SelectedTrackItemsIds = this.SelectedAudioTrackItemsIds
            };
        }
    }
}
