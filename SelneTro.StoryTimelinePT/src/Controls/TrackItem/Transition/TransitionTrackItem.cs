/*
 * Transition item control; its only behaviour is reporting the transition item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Transition
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class TransitionTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.TransitionType;
    }
}
