using System.Collections.Generic;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied transition, to be applied between the given clips.
    /// </summary>
    public class CopyPasteTransition : CopyPasteContent
    {
        public List<string> ClipIds { get; set; }
        public TransitionType TransitionType { get; set; }
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public double TranTime { get; set; }
    }
}
