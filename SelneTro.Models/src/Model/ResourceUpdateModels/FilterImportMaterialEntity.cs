using System.Collections.Generic;

namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Imported materials and the project materials they are checked against.
    /// </summary>
    public class FilterImportMaterialEntity
    {
        public List<MaterialModel> ImportMaterials { get; } = new List<MaterialModel>();
        public List<MaterialModel> ProjectMaterials { get; } = new List<MaterialModel>();
    }
}
