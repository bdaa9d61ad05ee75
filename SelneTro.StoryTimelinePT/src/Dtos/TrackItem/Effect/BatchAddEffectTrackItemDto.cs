/*
 * Describes a batch effect add: one material, a begin time and the selected track item ids, mapped
 * to an EffectMaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Effect
{
    public class BatchAddEffectTrackItemDto
    {
        public MaterialModel Material { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }
        /// <summary>
        /// Only these three fields are assigned. TrackId and ClipID are not set here, unlike in the
        /// drag-add effect request.
        /// </summary>
        public SelneTro.Models.OperationFlow.EffectMaterialAddEntity ConvertToEffectMaterialAddEntity()
        {
            return new SelneTro.Models.OperationFlow.EffectMaterialAddEntity()
            {
                Material = this.Material,
                BeginTime = this.BeginTime,
                SelectedTrackItemsIds = this.SelectedTrackItemsIds
            };
        }
    }
}
