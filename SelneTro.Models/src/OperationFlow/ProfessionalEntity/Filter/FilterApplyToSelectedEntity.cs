using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Filter
{
    /// <summary>
    /// Applies a filter to the selected clips.
    /// </summary>
    public class FilterApplyToSelectedEntity
    {
        public MaterialModel Material { get; set; }
        public List<string> ClipIds { get; set; }
    }
}
