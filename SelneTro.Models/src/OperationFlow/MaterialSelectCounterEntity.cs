namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// A material selected or unselected in the library.
    /// </summary>
    public class MaterialSelectCounterEntity
    {
        public bool IsAdd { get; set; }
        public MaterialModel MaterialModel { get; set; }
    }
}
