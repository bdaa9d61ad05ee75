/*
 * Describes a batch filter add: one material, a begin time and the selected track item ids. It
 * maps to the same EffectMaterialAddEntity that effects use.
 */
using SelneTro.Models;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter
{
    public class BatchAddFilterTrackItemDto
    {
        public MaterialModel Material { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }
        /// <summary>
        /// Assigns only these three fields; TrackId and ClipID are left unassigned, unlike in the
        /// drag-add filter request.
        /// </summary>
        public SelneTro.Models.OperationFlow.EffectMaterialAddEntity ConvertToFilterMaterialAddEntity()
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
