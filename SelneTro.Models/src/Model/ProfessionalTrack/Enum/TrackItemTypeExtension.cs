using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// Maps timeline item kinds to the element kinds the back end handles.
    /// </summary>
    public static class TrackItemTypeExtension
    {
        /// <summary>
        /// The element kind of a timeline item. Images, like videos, are media clips (split and
        /// deleted through the media logic); texts are pictures; elements are animations.
        /// </summary>
        public static TimeLineItemType ParseToTimeLineItemType(this TrackItemType trackItemType)
        {
            switch (trackItemType)
            {
                case TrackItemType.Video:
                case TrackItemType.CommonVideo:
                case TrackItemType.MixVideo:
                case TrackItemType.Media:
                case TrackItemType.Material:
                case TrackItemType.MaterialTrackItemModel:
                case TrackItemType.Clip:
                case TrackItemType.ProjectClip:
                case TrackItemType.Image:
                    return TimeLineItemType.VIDEO;
                case TrackItemType.Text:
                case TrackItemType.Subtitle:
                case TrackItemType.SubtitleItem:
                case TrackItemType.Caption:
                case TrackItemType.BlankCaption:
                    return TimeLineItemType.PICTURE;
                case TrackItemType.Element:
                    return TimeLineItemType.ANIMATION;
                case TrackItemType.Audio:
                case TrackItemType.CommonAudio:
                    return TimeLineItemType.AUDIO;
                case TrackItemType.Filter:
                    return TimeLineItemType.FILTER;
                case TrackItemType.Effect:
                case TrackItemType.CustomEffect:
                    return TimeLineItemType.EFFECT;
                case TrackItemType.Motion:
                    return TimeLineItemType.MOTION;
                case TrackItemType.Transition:
                    return TimeLineItemType.TRANSITION;
                default:
                    return TimeLineItemType.Unknown;
            }
        }
    }
}
