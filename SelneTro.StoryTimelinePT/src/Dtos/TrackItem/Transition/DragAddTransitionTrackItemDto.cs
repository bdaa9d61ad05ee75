/*
 * Carries a drag-and-drop transition add, including the transition type and the selected clip ids,
 * and converts it to a TransMaterialAddEntity.
 */
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;

using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition
{
    public class DragAddTransitionTrackItemDto
    {
        public MaterialModel Material { get; set; }

        /// <summary>
        /// Starts as an empty list, so a request with no clips still passes a non-null list to the
        /// entity.
        /// </summary>
        public List<string> ClipIds { get; set; } = new List<string>();

        public TransitionType TransitionType { get; set; }

        public string[] SelectedTrackItemsIds { get; set; }

        public TransMaterialAddEntity ConvertToTransMaterialAddEntity()
        {
            return new TransMaterialAddEntity()
            {
                Material = this.Material,
                TransitionType = TransitionType,
                ClipIds = ClipIds,
                SelectedTrackItemsIds = SelectedTrackItemsIds
            };
        }
    }
}
