namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// Kinds of track (names as the parts use them).
    /// </summary>
    public enum TrackType
    {
        Audio,
        Material,
        Main,
        Helper,
        None,
        Unknown,
        SUBTITLE,

        #region 别名
        // The timeline's clean and dispose name the track kinds its models carry (Audio,
        // Material) as Auidio and Video, the back end makes media tracks as Video: one kind is
        // one value.
        /// <summary>the back end's and the timeline's clean name of <see cref="Material"/> (a media track)</summary>
        Video = Material,
        /// <summary>the timeline's clean name of <see cref="Audio"/></summary>
        Auidio = Audio,
        /// <summary>the track name's name of <see cref="Audio"/></summary>
        AudioTrack = Audio,
        // The timeline's clip drags move a clip only onto a track of kind Professional (video)
        // or Custom (the other visual clips); its models make every visual track Material.
        /// <summary>the video clip drag's name of <see cref="Material"/></summary>
        Professional = Material,
        /// <summary>the other visual clip drags' name of <see cref="Material"/></summary>
        Custom = Material,
        #endregion
    }
}
