namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Kinds of timeline element (names as the parts use them).
    /// </summary>
    public enum TimeLineItemType
    {
        Text,
        Audio,
        Motion,
        Animation,
        Filter,
        Video,
        Effect,
        Transition,
        Clip,
        VIDEO,
        PICTURE,
        Image,
        MediaMove,
        ANIMATION,
        MainVideo,
        Music,
        TrackFilter,
        MEDIA,
        ELEMENT,
        TEXT,
        video,
        Effects,
        AudioAndVideo,
        特技效果,
        AttachClip,
        Unknown,
        EffectLayer,
        Media,
        TrackEffect,
        AUDIO,
        FILTER,
        EFFECT,
        MOTION,
        TRANSITION,
        Transistion,
        TransitionSign,
        AudioClip,
        TrackMotion,
        VideoClip,
    }
}
