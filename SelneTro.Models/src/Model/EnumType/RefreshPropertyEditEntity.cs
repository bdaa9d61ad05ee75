using System.Collections.Generic;
using SelneTro.Models.OperationFlow;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Elements the property editor is to show.
    /// </summary>
    public class RefreshPropertyEditEntity
    {
        public List<PropertyEditEntity> EditItems { get; set; }
        public bool ReloadEdit { get; set; }
    }
}
