namespace SelneTro.Models.Ext
{
    /// <summary>
    /// Track id helpers. Track ids are "Track" followed by the track level.
    /// </summary>
    public static class TrackIdExtension
    {
        private const string TrackPrefix = "Track";

        /// <summary>
        /// Zero-based index of a track id ("Track1", the main track, is 0); 0 when the id carries no number.
        /// </summary>
        public static int GetTrackID(this string trackId)
        {
            if (string.IsNullOrEmpty(trackId))
            {
                return 0;
            }
            var number = trackId.StartsWith(TrackPrefix) ? trackId.Substring(TrackPrefix.Length) : trackId;
            return int.TryParse(number, out int level) ? level - 1 : 0;
        }

        /// <summary>
        /// Track id of a level (3 is "Track3").
        /// </summary>
        public static string LevelToTrack(this int level)
        {
            return TrackPrefix + level;
        }
    }
}
