namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Filter
{
    /// <summary>
    /// Applies a filter to all clips.
    /// </summary>
    public class FilterApplyToAllEntity
    {
        public MaterialModel Material { get; set; }
    }
}
