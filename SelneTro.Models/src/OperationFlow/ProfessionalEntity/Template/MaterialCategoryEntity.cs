namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Template
{
    /// <summary>
    /// A category and its count of materials.
    /// </summary>
    public class MaterialCategoryEntity
    {
        public int Count { get; set; }
        public string Title { get; set; }
    }
}
