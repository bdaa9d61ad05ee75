/*
 * Carries a batch transition add for a list of clip ids and converts it to a
 * TransMaterialAddEntity holding only the material and the ids.
 */
using SelneTro.Models;
using SelneTro.Models.OperationFlow;

using System.Collections.Generic;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition
{
    public class BatchAddTransitionTrackItemDto
    {
        public MaterialModel Material { get; set; }

        public List<string> ClipIds { get; set; }

        /// <summary>
        /// ClipIds has no initializer here, so a list that was never set reaches the entity as
        /// null.
        /// </summary>
        public TransMaterialAddEntity ConvertToTransMaterialAddEntity()
        {
            return new TransMaterialAddEntity()
            {
                Material = Material,
                ClipIds = ClipIds
            };
        }
    }
}
