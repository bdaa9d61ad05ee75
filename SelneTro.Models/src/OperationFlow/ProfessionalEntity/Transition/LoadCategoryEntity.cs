namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Loads the categories of a material kind.
    /// </summary>
    public class LoadCategoryEntity
    {
        public MaterialCategoryType Type { get; set; }
    }
}
