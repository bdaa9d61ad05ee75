/*
 * Text item control; its only behaviour is reporting the text item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Text
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class TextTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.TextType;
    }
}
