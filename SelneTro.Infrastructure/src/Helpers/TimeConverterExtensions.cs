namespace SelneTro.Infrastructure.Helpers
{
    /// <summary>
    /// Extension forms of the frame and track id helpers.
    /// </summary>
    public static class TimeConverterExtensions
    {
        private const string AudioTrackPrefix = "AudioTrack";

        /// <summary>
        /// See <see cref="TimeConverter.GetFPSLength"/>.
        /// </summary>
        public static int GetFPSLength(this int frameSpan)
        {
            return TimeConverter.GetFPSLength(frameSpan);
        }

        /// <summary>
        /// See <see cref="TimeConverter.GetOut"/>.
        /// </summary>
        public static int GetOut(this int length)
        {
            return TimeConverter.GetOut(length);
        }

        /// <summary>
        /// Zero-based index of an audio track id ("AudioTrack2" gives 2); -1 for any other id.
        /// </summary>
        public static int GetAudioTrackID(this string trackId)
        {
            if (trackId != null && trackId.StartsWith(AudioTrackPrefix)
                && int.TryParse(trackId.Substring(AudioTrackPrefix.Length), out var index))
            {
                return index;
            }
            return -1;
        }
    }
}
