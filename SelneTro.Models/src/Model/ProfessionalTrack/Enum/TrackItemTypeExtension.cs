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
                case TrackItemType.VideoType:
                case TrackItemType.VideoTrackItem:
                case TrackItemType.CommonVideo:
                case TrackItemType.MixVideo:
                case TrackItemType.Media:
                case TrackItemType.Material:
                case TrackItemType.MaterialTrackItemModel:
                case TrackItemType.Clip:
                case TrackItemType.ProjectClip:
                case TrackItemType.视频:
                case TrackItemType.Image:
                case TrackItemType.ImageType:
                case TrackItemType.ImageTrackItem:
                case TrackItemType.ImageTrackItemModel:
                case TrackItemType.图片:
                    return TimeLineItemType.VIDEO;
                case TrackItemType.Text:
                case TrackItemType.TextAdd:
                case TrackItemType.TextType:
                case TrackItemType.TextTrackItem:
                case TrackItemType.Subtitle:
                case TrackItemType.SubtitleItem:
                case TrackItemType.Caption:
                case TrackItemType.BlankCaption:
                    return TimeLineItemType.PICTURE;
                case TrackItemType.Element:
                case TrackItemType.ElementType:
                case TrackItemType.ElementTrackItem:
                case TrackItemType.ElementTrackItemModel:
                    return TimeLineItemType.ANIMATION;
                case TrackItemType.Audio:
                case TrackItemType.AudioTrackItem:
                case TrackItemType.AudioTrackItemModel:
                case TrackItemType.CommonAudio:
                    return TimeLineItemType.AUDIO;
                case TrackItemType.Filter:
                case TrackItemType.FilterType:
                case TrackItemType.FilterTrackItem:
                case TrackItemType.FilterTrackItemModel:
                    return TimeLineItemType.FILTER;
                case TrackItemType.Effect:
                case TrackItemType.EffectType:
                case TrackItemType.EffectTrackItem:
                case TrackItemType.CustomEffect:
                    return TimeLineItemType.EFFECT;
                case TrackItemType.Motion:
                case TrackItemType.MotionType:
                case TrackItemType.MotionTrackItem:
                    return TimeLineItemType.MOTION;
                case TrackItemType.Transition:
                case TrackItemType.TransitionType:
                case TrackItemType.TransitionTrackItem:
                    return TimeLineItemType.TRANSITION;
                default:
                    return TimeLineItemType.Unknown;
            }
        }
    }
}
