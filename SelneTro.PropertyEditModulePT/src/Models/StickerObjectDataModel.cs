using System.Collections.Generic;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 气泡文字数据模型 (the textBox of a bubble text html)
    /// </summary>
    public class StickerObjectDataModel
    {
        public string Id { get; set; }

        /// <summary>
        /// 主体ID (the clip)
        /// </summary>
        public string MainId { get; set; }

        /// <summary>
        /// 分段索引: which textBox of the html
        /// </summary>
        public int? SegmentIndex { get; set; }

        #region Box
        public double BaseWidth { get; set; }
        public double BaseHeight { get; set; }
        public double LeftPercent { get; set; }
        public double TopPercent { get; set; }
        public double Rotation { get; set; }
        public string Opacity { get; set; } = "1";
        public int zIndex { get; set; }
        public bool? IsVirtual { get; set; }
        #endregion

        #region Bubble
        public BubbleSizeModel BubbleOriginalSize { get; set; }
        public BubbleContentRecModel BubbleContentRec { get; set; }
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double TransformX { get; set; }
        public double TransformY { get; set; }

        /// <summary>
        /// 气泡背景图（data url）
        /// </summary>
        public string backgroundImagePath { get; set; }
        #endregion

        #region Text
        public string TextContent { get; set; }
        public string TextAlign { get; set; }
        public string Color { get; set; }
        public string BackgroundColor { get; set; }
        public string FontFamily { get; set; }
        public string FontSize { get; set; }
        public string FontWeight { get; set; }
        public string FontStyle { get; set; }
        public string LineHeight { get; set; }
        public string TextShadow { get; set; }
        public double TextScaleX { get; set; } = 1;
        public double TextScaleY { get; set; } = 1;
        public double MarginLeft { get; set; }
        public double MarginTop { get; set; }
        public List<List<CharacterStyleModel>> CharStyles { get; set; }
        #endregion
    }
}
