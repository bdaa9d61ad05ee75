/*
 * Carries the font, size, line spacing, alignment and foreground and background colours of a text
 * being edited as plain settable values, using WPF types for the alignment and the brushes; it has
 * no behaviour of its own.
 */
using System.Windows;
using System.Windows.Media;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Font and colours of a text being edited.
    /// </summary>
    public class TextPropertyModel
    {
        public string FontContent { get; set; }
        public string FontFamily { get; set; }
        public string FontSize { get; set; }
        public bool FontIsBold { get; set; }
        public bool FontIsItalic { get; set; }
        public double FontLineSpacing { get; set; }
        public TextAlignment FontAlignment { get; set; }
        public SolidColorBrush Foreground { get; set; }
        public SolidColorBrush Background { get; set; }
    }
}
