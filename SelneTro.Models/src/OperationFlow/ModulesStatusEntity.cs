using SelneTro.Models.Model.EnumType;
using System.Collections.Generic;
using SelneTro.Models.Interfaces;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Status of a module and its selection.
    /// </summary>
    public class ModulesStatusEntity
    {
        public ModulesStatus Status { get; set; }
        public List<ITimeLineItem> SelectedContent { get; set; }
        public List<ITimeLineItem> SelectionElementList { get; set; }
    }
}
