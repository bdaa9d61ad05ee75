using System.Windows.Controls;
using System.Windows.Data;

namespace SelneTro.Controls
{
    /// <summary>
    /// A rich text box whose caret takes the text colour, so it stays visible on a transparent background.
    /// </summary>
    public class CaretRichTextBox : RichTextBox
    {
        public CaretRichTextBox()
        {
            SetBinding(CaretBrushProperty, new Binding(nameof(Foreground)) { Source = this });
        }
    }
}
