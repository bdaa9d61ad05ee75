using System.Collections.Generic;
using SelneTro.Models.Interfaces;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Material library event: categories or materials loaded or selected.
    /// </summary>
    public class MaterialEventEntity
    {
        public MaterialEventType Status { get; set; }
        public List<ICategory> Categories { get; set; }
        public MaterialCategoryType Type { get; set; }
        public List<MaterialModel> Materials { get; set; }
        public string CategoryName { get; set; }
        public MaterialModel Material { get; set; }
    }
}
