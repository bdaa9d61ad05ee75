/*
 * Carries a batch request to add one motion material and converts it to an
 * EffectMaterialAddEntity; the single MaterialModel goes to Material, and no track or clip id is
 * set.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion
{
    public class BatchAddMotionTrackItemDto
    {
        public MaterialModel MaterialModel { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        public EffectMaterialAddEntity ConvertToEffectMaterialAddEntity()
        {
            return new EffectMaterialAddEntity
            {
                BeginTime = BeginTime,
                Material = MaterialModel,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
