using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A text item of a template.
    /// </summary>
    public class TextModel : EditItemBase
    {
        public int TextNo { get; set; }
        /// <summary>
        /// The XAML Section of the text. If blank, a save leaves the page's lines unchanged.
        /// </summary>
        public string SectionContent { get; set; }
        public string InitialStyle { get; set; }
        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// A value of 0 or less keeps the page's line-height on save.
        /// </summary>
        public double LineHeight { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Written as scale(ScaleX, ScaleY) on the text layer.
        /// </summary>
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double NoScaleHtmlWidth { get; set; }
        public double NoScaleHtmlHeight { get; set; }
        public bool IsStickerModel { get; set; }
        public BubbleTextConfig BubbleText { get; set; }
    }
}
