using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Properties of a transition: length in seconds, placement and whether it goes to every clip.
    /// </summary>
    public class TransitionPropertiesModel : AbstractPropertiesModel
    {
        public TransitionPropertiesModel(double transitionDuration, TransitionType transitionMode, bool isApplyAll)
        {
            TransitionDuration = transitionDuration;
            TransitionMode = transitionMode;
            IsApplyAll = isApplyAll;
        }

        public double TransitionDuration { get; set; }
        public TransitionType TransitionMode { get; set; }
        public bool IsApplyAll { get; set; }
    }
}
