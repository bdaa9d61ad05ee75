using SelneTro.Models.OperationFlow;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Request for the materials of a category, sorted by a field.
    /// </summary>
    public class LoadCategoryItemsEntity
    {
        public string CategoryName { get; set; }
        public MaterialCategoryType Type { get; set; }
        public string SortField { get; set; }
        public string SortWay { get; set; }
    }
}
