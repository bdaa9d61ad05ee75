namespace SelneTro.Models.Model.Text
{
    /// <summary>
    /// Values of MaterialModel.TextType.
    /// </summary>
    public static class TextConstant
    {
        /// <summary>
        /// A media text template (clip with attribute and watermark filters).
        /// </summary>
        public const string _TextTemplate = "TextTemplate";
    }
}
