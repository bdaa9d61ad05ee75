/*
 * Motion item control; its only behaviour is reporting the motion item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Motion
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class MotionTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.MotionType;
    }
}
