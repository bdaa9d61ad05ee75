/*
 * Carries a drag-and-drop request to add one motion material and converts it to an
 * EffectMaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion
{
    public class DragAddMotionTrackItemDto
    {
        public string TrackItemId { get; set; }

        public MaterialModel MaterialModel { get; set; }

        public string TrackId { get; set; }

        public int BeginTime { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        /// <summary>
        /// TrackItemId is passed as ClipID, while TrackId, BeginTime, the material and the selected
        /// ids are copied unchanged; the id array is shared by reference.
        /// </summary>
        public EffectMaterialAddEntity ConvertToEffectMaterialAddEntity()
        {
            return new EffectMaterialAddEntity
            {
                ClipID = TrackItemId,
                BeginTime = BeginTime,
                TrackId = TrackId,
                Material = MaterialModel,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
