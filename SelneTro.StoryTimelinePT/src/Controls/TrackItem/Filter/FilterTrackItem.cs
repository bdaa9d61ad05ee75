/*
 * Filter item control; its only behaviour is reporting the filter item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Filter
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class FilterTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.FilterType;
    }
}
