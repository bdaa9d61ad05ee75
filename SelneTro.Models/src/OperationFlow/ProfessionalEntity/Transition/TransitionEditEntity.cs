/*
 * Transition edit that keeps the transition with its properties before the change (Src) and after
 * it (Dest).
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Edit of a transition.
    /// </summary>
    public class TransitionEditEntity
    {
        /// <summary>
        /// Holds the edited transition as a TransitionContent.
        /// </summary>
        public TransitionContent ClipContent { get; set; }
        public TransitionPropertiesModel DestEditProperties { get; set; }
        public TransitionPropertiesModel SrcEditProperties { get; set; }
    }
}
