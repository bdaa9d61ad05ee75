/*
 * Materials of one category within a material kind.
 */
using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Template
{
    /// <summary>
    /// Materials of a category.
    /// </summary>
    public class MaterialCategoryItemEntity
    {
        public MaterialCategoryType Type { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// Get-only and created empty, so callers add to it and never find it null.
        /// </summary>
        public List<MaterialModel> Materials { get; } = new List<MaterialModel>();
    }
}
