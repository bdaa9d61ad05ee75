using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Applies a transition to the selected clips.
    /// </summary>
    public class TransitionApplyToSelectedEntity
    {
        public MaterialModel Material { get; set; }
        public List<string> ClipIds { get; set; }
    }
}
