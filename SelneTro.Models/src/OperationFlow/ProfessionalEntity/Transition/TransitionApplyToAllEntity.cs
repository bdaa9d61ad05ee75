namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Applies a transition between all clips.
    /// </summary>
    public class TransitionApplyToAllEntity
    {
        public MaterialModel Material { get; set; }
    }
}
