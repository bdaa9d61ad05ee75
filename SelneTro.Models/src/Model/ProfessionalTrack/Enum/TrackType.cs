namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// Kinds of track (names as the parts use them).
    /// </summary>
    public enum TrackType
    {
        Audio,
        Video,
        Material,
        Main,
        Professional,
        Auidio,
        AudioTrack,
        Helper,
        None,
        Unknown,
        Custom,
        SUBTITLE,
    }
}
