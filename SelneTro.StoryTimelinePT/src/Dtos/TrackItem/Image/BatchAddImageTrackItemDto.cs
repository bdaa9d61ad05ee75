/*
 * Carries a batch image-add request and copies its materials, track, begin time and selected ids
 * onto a MaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Image
{
    public class BatchAddImageTrackItemDto
    {
        public List<MaterialModel> Materials { get; set; }

        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// Lists and arrays are assigned by reference, not copied, so the entity sees later changes
        /// to them.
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
