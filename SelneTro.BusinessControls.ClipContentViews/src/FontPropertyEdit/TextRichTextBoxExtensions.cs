namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// Release of a text item's rich text box.
    /// </summary>
    internal static class TextRichTextBoxExtensions
    {
        #region Methods
        /// <summary>
        /// Drops the box's paste binding and its document content once its text item is disposed.
        /// </summary>
        public static void Dispose(this TextRichTextBox textBox)
        {
            textBox.CommandBindings.Clear();
            textBox.Document.Blocks.Clear();
        }
        #endregion
    }
}
