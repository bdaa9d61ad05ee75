/*
 * Element item control; its only behaviour is reporting the element item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Element
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class ElementTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.ElementType;
    }
}
