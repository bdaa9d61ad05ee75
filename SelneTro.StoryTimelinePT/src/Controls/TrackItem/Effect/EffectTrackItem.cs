/*
 * Effect item control; its only behaviour is reporting the effect item type.
 */
namespace SelneTro.StoryTimelinePT.Controls.TrackItem.Effect
{
    using SelneTro.Models.Model.ProfessionalTrack.Enum;

    public class EffectTrackItem : TrackItemBase
    {
        public override TrackItemType TrackItemType => TrackItemType.EffectType;
    }
}
