/*
 * Describes an effect material dropped onto a track at a begin time, and maps it to an
 * EffectMaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect
{
    public class DragAddEffectTrackItemDto
    {
        public string TrackItemId { get; set; }
        public MaterialModel Material { get; set; }
        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// TrackItemId is passed as ClipID. Together with TrackId, this is what sets the request
        /// apart from the batch effect add, which assigns neither.
        /// </summary>
        public SelneTro.Models.OperationFlow.EffectMaterialAddEntity ConvertToEffectMaterialAddEntity()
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
