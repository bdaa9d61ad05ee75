using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition
{
    /// <summary>
    /// A clip before and after an edit, for its key frames and transitions.
    /// </summary>
    public class UpdateTrackTransitionEntity
    {
        public AddClipContent DestClipContent { get; set; }
        public AddClipContent SrcClipContent { get; set; }
    }
}
