/*
 * Describes a filter material dropped onto a track at a begin time. It maps to an
 * EffectMaterialAddEntity, the entity type effects also use.
 */
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter
{
    public class DragAddFilterTrackItemDto
    {
        public string TrackItemId { get; set; }

        public MaterialModel Material { get; set; }
        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// TrackItemId is passed as ClipID, and TrackId is set as well. The batch filter request
        /// sets neither of these.
        /// </summary>
        public SelneTro.Models.OperationFlow.EffectMaterialAddEntity ConvertToFilterMaterialAddEntity()
        {
            return new SelneTro.Models.OperationFlow.EffectMaterialAddEntity()
            {
                TrackId = this.TrackId,
                Material = this.Material,
                BeginTime = this.BeginTime,
                ClipID = this.TrackItemId,
                SelectedTrackItemsIds = this.SelectedTrackItemsIds
            };
        }
    }
}
