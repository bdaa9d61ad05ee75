using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// Kinds of timeline item (names as the parts use them).
    /// </summary>
    public enum TrackItemType
    {
        VideoTrackItem,
        Video,
        AudioTrackItem,
        Transition,
        Audio,
        Image,
        ImageTrackItem,
        CommonAudio,
        CommonVideo,
        Material,
        Subtitle,
        Text,
        图片,
        视频,
        None,
        临时预览,
        EffectTrackItem,
        Element,
        Empty,
        Media,
        MixVideo,
        Motion,
        AudioTrackItemModel,
        BlankCaption,
        Caption,
        Clip,
        CustomEffect,
        Effect,
        EffectType,
        ElementTrackItem,
        ElementTrackItemModel,
        ElementType,
        Filter,
        FilterTrackItem,
        FilterTrackItemModel,
        FilterType,
        ImageTrackItemModel,
        ImageType,
        MaterialTrackItemModel,
        MotionTrackItem,
        MotionType,
        ProjectClip,
        SubtitleItem,
        TextAdd,
        TextTrackItem,
        TextType,
        TransitionTrackItem,
        TransitionType,
        Unknown,
        VideoType,
    }
}
