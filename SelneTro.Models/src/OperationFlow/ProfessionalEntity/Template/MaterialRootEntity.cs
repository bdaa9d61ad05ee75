using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Template
{
    /// <summary>
    /// Categories of a material kind.
    /// </summary>
    public class MaterialRootEntity
    {
        public List<MaterialCategoryEntity> Categories { get; } = new List<MaterialCategoryEntity>();
        public MaterialCategoryType Type { get; set; }
    }
}
