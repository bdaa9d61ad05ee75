namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// Kinds of timeline item (names as the parts use them).
    /// </summary>
    public enum TrackItemType
    {
        Video,
        Transition,
        Audio,
        Image,
        CommonAudio,
        CommonVideo,
        Material,
        Subtitle,
        Text,
        None,
        临时预览,
        Element,
        Empty,
        Media,
        MixVideo,
        Motion,
        BlankCaption,
        Caption,
        Clip,
        CustomEffect,
        Effect,
        Filter,
        MaterialTrackItemModel,
        ProjectClip,
        SubtitleItem,
        Unknown,

        #region 别名
        // The timeline's clip models, its template selector, its crop/speed/reverse checks, its
        // trim switch, its clip controls and its drop and transition code name each clip kind
        // differently: one kind is one value.
        /// <summary>the crop/speed/reverse checks' and the trim switch's name of <see cref="Video"/></summary>
        VideoTrackItem = Video,
        /// <summary>the video clip control's and the transition move's name of <see cref="Video"/></summary>
        VideoType = Video,
        /// <summary>the drop code's name of <see cref="Video"/></summary>
        视频 = Video,
        /// <summary>the crop check's and the trim switch's name of <see cref="Image"/></summary>
        ImageTrackItem = Image,
        /// <summary>the image clip model's name of <see cref="Image"/></summary>
        ImageTrackItemModel = Image,
        /// <summary>the image clip control's and the transition move's name of <see cref="Image"/></summary>
        ImageType = Image,
        /// <summary>the drop code's name of <see cref="Image"/></summary>
        图片 = Image,
        /// <summary>the speed/reverse checks' and the trim switch's name of <see cref="Audio"/></summary>
        AudioTrackItem = Audio,
        /// <summary>the audio clip model's name of <see cref="Audio"/></summary>
        AudioTrackItemModel = Audio,
        /// <summary>the text clip model's name of <see cref="Text"/></summary>
        TextAdd = Text,
        /// <summary>the trim switch's name of <see cref="Text"/></summary>
        TextTrackItem = Text,
        /// <summary>the text clip control's and the transition move's name of <see cref="Text"/></summary>
        TextType = Text,
        /// <summary>the trim switch's name of <see cref="Filter"/></summary>
        FilterTrackItem = Filter,
        /// <summary>the filter clip model's name of <see cref="Filter"/></summary>
        FilterTrackItemModel = Filter,
        /// <summary>the filter clip control's name of <see cref="Filter"/></summary>
        FilterType = Filter,
        /// <summary>the effect clip model's and the trim switch's name of <see cref="Effect"/></summary>
        EffectTrackItem = Effect,
        /// <summary>the effect clip control's name of <see cref="Effect"/></summary>
        EffectType = Effect,
        /// <summary>the trim switch's name of <see cref="Transition"/></summary>
        TransitionTrackItem = Transition,
        /// <summary>the transition clip control's name of <see cref="Transition"/></summary>
        TransitionType = Transition,
        /// <summary>the trim switch's name of <see cref="Motion"/></summary>
        MotionTrackItem = Motion,
        /// <summary>the motion clip control's name of <see cref="Motion"/></summary>
        MotionType = Motion,
        /// <summary>the trim switch's name of <see cref="Element"/></summary>
        ElementTrackItem = Element,
        /// <summary>the element clip model's name of <see cref="Element"/></summary>
        ElementTrackItemModel = Element,
        /// <summary>the element clip control's name of <see cref="Element"/></summary>
        ElementType = Element,
        #endregion
    }
}
