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
        Image,
        MainVideo,
        Music,
        MEDIA,
        ELEMENT,
        TEXT,
        video,
        AudioAndVideo,
        Unknown,
        EffectLayer,
        Media,
        TRANSITION,
        AudioClip,
        VideoClip,

        // The delete (BatchDeleteCommand) names the kinds the split (BatchSplitCommand) names
        // otherwise, and the timeline (RemoveTransitionTrackItemDto) names a transition 特技效果;
        // one kind is one value, so a timeline item reaches both.
        VIDEO = Media,
        PICTURE = Text,
        ANIMATION = Animation,
        AUDIO = Music,
        FILTER = TrackFilter,
        EFFECT = TrackEffect,
        MOTION = TrackMotion,
        特技效果 = TRANSITION,
        // The property panel (ApiClient.SavePropertyEdit) names the transition Transistion.
        Transistion = Transition,
        // The commands tell the timeline (DoUpdateTrackItemBeginEndTime) a clip's new begin and end
        // under these names.
        MediaMove = Clip,
        AttachClip = Clip,
        TrackFilter = Filter,
        TrackEffect = Effect,
        TrackMotion = Motion,
        TransitionSign = Transition,
        // The canvas editor (EditContainer.RefreshBackground) names the preview overlay's effect item
        // (PreviewEditController) Effects.
        Effects = EffectLayer,
    }
}
