using System.Collections.Generic;

namespace SelneTro.ExportService
{
    /// <summary>
    /// Export settings: Configs/ExportConfig.json of the install folder, else the built-in ones.
    /// </summary>
    public class ExportConfig
    {
        public double FrameRate { get; set; } = 25;

        public List<ExportConfigPlatformType> PlatformTypes { get; set; } = new List<ExportConfigPlatformType>();

        public List<ExportConfigAudioDecoder> AudioDecoders { get; set; } = new List<ExportConfigAudioDecoder>();
    }

    /// <summary>
    /// A target (file format) with its sizes and video encoders.
    /// </summary>
    public class ExportConfigPlatformType
    {
        public string Name { get; set; }

        /// <summary>file extension without dot, e.g. "mp4"</summary>
        public string Format { get; set; }

        public List<TypeItem> TypeItems { get; set; } = new List<TypeItem>();

        public List<ExportConfigVideoDecoder> VideoDecoders { get; set; } = new List<ExportConfigVideoDecoder>();
    }

    /// <summary>
    /// An output size; the width follows the project's aspect ratio.
    /// </summary>
    public class TypeItem
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>kbit/s</summary>
        public int VideoBitrate { get; set; }
    }

    /// <summary>
    /// A video encoder family and its choices.
    /// </summary>
    public class ExportConfigVideoDecoder
    {
        public string Name { get; set; }

        public List<ExportConfigDecoderItem> Items { get; set; } = new List<ExportConfigDecoderItem>();
    }

    /// <summary>
    /// One video encoder.
    /// </summary>
    public class ExportConfigDecoderItem
    {
        public string Name { get; set; }
        /// <summary>encoder name, e.g. "libx264"</summary>
        public string Codec { get; set; }
    }

    /// <summary>
    /// An audio encoder.
    /// </summary>
    public class ExportConfigAudioDecoder
    {
        public string Name { get; set; }
        public string Codec { get; set; }
        /// <summary>kbit/s</summary>
        public int Bitrate { get; set; }
        public int SampleRate { get; set; }
    }
}
