using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Effect
{
    /// <summary>
    /// Applies an effect to the selected clips.
    /// </summary>
    public class EffectApplyToSelectedEntity
    {
        public List<string> ClipIds { get; set; }
        public MaterialModel Material { get; set; }
    }
}
