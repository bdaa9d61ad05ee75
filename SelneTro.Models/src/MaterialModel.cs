using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.Text;

namespace SelneTro.Models
{
    /// <summary>
    /// A material of the library or of the project (media, text, effect, transition, ...).
    /// </summary>
    public class MaterialModel
    {
        #region Fields

        private const string DistortKey = "distort";

        private static readonly string[] _videoExtensions = { ".webm", ".mp4", ".mov", ".avi" };

        #endregion

        #region Properties

        public string ID { get; set; }
        public MaterialType _Type { get; set; }
        public string Category { get; set; }
        public string CategoryPathName { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string SourceFileAddress { get; set; }
        /// <summary>
        /// Extension of the imported file, without the dot.
        /// </summary>
        public string FileFormat { get; set; }
        /// <summary>
        /// Size of the imported file in bytes.
        /// </summary>
        public long FileSize { get; set; }
        public string MaterialPath { get; set; }
        public string MaterialDownLoadUrl { get; set; }
        public string PreviewPath { get; set; }
        public string ThumImagePath { get; set; }
        /// <summary>
        /// Frame of the source used as thumbnail.
        /// </summary>
        public int ThumbPosition { get; set; }
        public string PlayUrl { get; set; }
        public string EditUrl { get; set; }
        public string FullScreenUrl { get; set; }
        public string TextType { get; set; }
        public string TextVideoPath { get; set; }
        public bool IsDefaultText { get; set; }
        public string BarFile { get; set; }
        public string EffectName { get; set; }
        public EffectType EffectType { get; set; }
        public VideoEffectType VideoEffectType { get; set; }
        public string TransitionType { get; set; }
        public Dictionary<string, string> EffectJson { get; set; }
        /// <summary>
        /// Duration as a time string (FrameUtil.ConvertToFrame reads it).
        /// </summary>
        public string Duration { get; set; }
        public int FpsLength { get; set; }
        public double Fps { get; set; }
        public int In { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Loop { get; set; }
        public int SortIndex { get; set; }
        public bool IsSystem { get; set; }
        public bool IsDownload { get; set; }
        public bool IsNotFound { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// The "none" entry of a material list: applying it removes the effect.
        /// </summary>
        public bool NoneEffect { get; set; }
        /// <summary>
        /// Creation time of the source file.
        /// </summary>
        public DateTime FileCreateTime { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A text whose content is a video (it has a TextType other than the media text template).
        /// </summary>
        public bool IsVideoText()
        {
            return !string.IsNullOrEmpty(TextType) && TextType != TextConstant._TextTemplate;
        }

        /// <summary>
        /// A media text template.
        /// </summary>
        public bool IsMediaTextTemplate()
        {
            return TextType == TextConstant._TextTemplate;
        }

        /// <summary>
        /// A bubble whose source is a video; its still background is the png beside it.
        /// </summary>
        public bool IsVideoBubbleText()
        {
            if (string.IsNullOrEmpty(SourceFileAddress))
            {
                return false;
            }
            return _videoExtensions.Contains(Path.GetExtension(SourceFileAddress).ToLowerInvariant());
        }

        /// <summary>
        /// An effect laid over the picture (its effect json carries a distort value).
        /// </summary>
        public bool IsOverlayEffects()
        {
            return EffectJson != null && EffectJson.ContainsKey(DistortKey);
        }

        /// <summary>
        /// Sets the distort value of an overlay effect.
        /// </summary>
        public void SetOverlayEffectsDistort(string distort)
        {
            if (IsOverlayEffects())
            {
                EffectJson[DistortKey] = distort;
            }
        }

        #endregion
    }
}
