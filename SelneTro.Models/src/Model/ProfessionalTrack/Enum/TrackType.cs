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
        Professional,
        Helper,
        None,
        Unknown,
        Custom,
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
        #endregion
    }
}
