/*
 * Image item control; its only behaviour is reporting the image item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Image
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class ImageTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.ImageType;
    }
}
