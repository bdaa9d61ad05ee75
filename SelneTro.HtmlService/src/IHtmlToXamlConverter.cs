using SelneTro.Models.Model.EditDataModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.HtmlService
{
    /// <summary>
    /// Reads a clip's HTML (text boxes and SVG panels) into edit models and measures HTML text.
    /// </summary>
    public interface IHtmlToXamlConverter
    {
        /// <summary>Edit models of the HTML file: TextModel per text box, SVG models per panel.</summary>
        IEnumerable<EditItemBase> Converter(string htmlPath);

        /// <summary>
        /// True when c should be drawn with realFontName: fontName itself if it has the glyph, else the
        /// first installed font that has it.
        /// </summary>
        bool CanRenderText(string fontName, char c, out string realFontName);

        /// <summary>Size of the HTML text lines, unwrapped.</summary>
        Size CalcHtmlSize(string html);

        /// <summary>Font size that fits the text (turned by rotate degrees) into the sticker, and the text's size at it.</summary>
        Tuple<double, Size> CalcStickerHtmlSize(string html, Size stickerSize, double rotate);
    }
}
