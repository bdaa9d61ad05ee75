namespace SelneTro.Communication
{
    /// <summary>
    /// Properties of a media file as probed by ffprobe.
    /// </summary>
    public class PropertiesInfo
    {
        /// <summary>
        /// The video stream; null when the file has none.
        /// </summary>
        public StreamProperties Video { get; set; }

        /// <summary>
        /// The audio stream; null when the file has none.
        /// </summary>
        public StreamProperties Audio { get; set; }
    }

    /// <summary>
    /// Properties of one stream.
    /// </summary>
    public class StreamProperties
    {
        /// <summary>length in frames (at the project frame rate for audio)</summary>
        public int Length { get; set; }
        public double FrameRate { get; set; }
        /// <summary>duration as "hh:mm:ss.fff"</summary>
        public string Time { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
