/*
 * Represents one node of the simplified XAML tree (section, paragraph or run) with its style and
 * children, and writes that node as XAML markup. It also supplies the values HtmlDocument copies
 * into HTML: a font name that can be swapped per character through the IHtmlToXamlConverter
 * service, and colours as #AARRGGBB text. Each instance looks up that service from the running
 * application when it is constructed.
 */
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal class XamlElement
    {
        /// <summary>
        /// Looked up in the constructor; when it is null, FontName returns the family source
        /// unchanged.
        /// </summary>
        private IHtmlToXamlConverter _htmlToXamlConverter;
        public string Name { get; set; }
        public string XmlSpace { get; set; }
        public Brush Background { get; set; }

        /// <summary>
        /// Returns an empty string when there is no background, and #AARRGGBB text for a solid
        /// brush, for example #FFFFFFFF for opaque white.
        /// </summary>
        public string HtmlBackground
        {
            get
            {
                if (Background != null)
                {
                    return BrushToHtmlHex(Background).ToString();
                }
                return string.Empty;
            }
        }
        public FontFamily FontFamily { get; set; }
        public string FontName
        {
            get
            {
                // FontFamily must be set before this is read, because its Source is taken
                // unconditionally.
                string fontName = FontFamily.Source;
                if (!string.IsNullOrEmpty(Text) && _htmlToXamlConverter != null)
                {
                    // Only Text[0] is checked, which is why runs are split into single characters.
                    // When the service reports the font can render that character, the real font
                    // name it returns replaces the family source. Sections and paragraphs have no
                    // text, so they keep the family source.
                    bool isCanRender = _htmlToXamlConverter.CanRenderText(fontName, Text[0], out string realFontName);
                    if (isCanRender)
                    {
                        fontName = realFontName;
                    }
                }
                return fontName;
            }
           
        }
        public Brush Foreground { get; set; }
        public string HtmlForeground
        {
            get
            {
                if (Foreground != null)
                {
                    return BrushToHtmlHex(Foreground).ToString();
                }
                return string.Empty;
            }
        }
        public double FontSize { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public double LineHeight { get; set; }
        public string Text { get; set; }

        public List<XamlElement> Childs { get; set; } = new List<XamlElement>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public XamlElement()
        {
            // Each element does its own lookup, so every element created needs the application's
            // service provider to be available.
            _htmlToXamlConverter = System.Windows.Application.Current.GetService<IHtmlToXamlConverter>();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<").Append(Name).Append(" ");//<Run
            //<Section xml:space="preserve" Background="Transparent" FontFamily="HGGothicE|HGGothicE" Foreground="#FFFFFFFF" 
            //FontSize="68.76" TextAlignment="Left" FontStyle="Normal" FontWeight="Normal">
            if (!string.IsNullOrEmpty(XmlSpace))
            {
                builder.Append("xml:space=\"").Append(XmlSpace).Append("\" ");
            }
            if (Background != null)
            {
                // The background is written only when it is set, and a brush that is not a
                // SolidColorBrush throws here.
                builder.Append("Background=\"").Append(BrushToHtmlHex(Background)).Append("\" ");
            }
            builder.Append("FontFamily=\"").Append(FontName).Append("\" ");
            if (!string.IsNullOrEmpty(HtmlForeground))
            {
                builder.Append("Foreground=\"").Append(HtmlForeground).Append("\" ");
            }
            // Numbers are formatted with the invariant culture, as in the HTML output.
            builder.Append("FontSize=\"").Append(FontSize.ToString(CultureInfo.InvariantCulture)).Append("\" ");
            // In WPF, TextAlignment and LineHeight belong to blocks and not to Run, so they are
            // written only for sections and paragraphs.
            if (Name != "Run")
            {
                builder.Append("TextAlignment=\"").Append(TextAlignment).Append("\" ");
            }
            // Enum values are written by name, such as Normal for FontStyle and Bold for
            // FontWeight.
            builder.Append("FontStyle=\"").Append(FontStyle).Append("\" ");
            builder.Append("FontWeight=\"").Append(FontWeight).Append("\"");
            if (LineHeight > 0)
            {
                if (Name != "Run")
                {
                    builder.Append(" LineHeight=\"").Append(LineHeight.ToString(CultureInfo.InvariantCulture)).Append("\"");
                }
            }
            builder.Append('>');
            // Text takes precedence over Childs.
            if (!string.IsNullOrEmpty(Text))
            {
                builder.Append(EscapeXml(Text));
            }
            else if (Childs != null && Childs.Count > 0)
            {
                foreach (var xamlElement in Childs)
                {
                    builder.Append(xamlElement.ToString());
                }
            }
            builder.Append("</").Append(Name).Append(">");
            return builder.ToString();
        }

        private string EscapeXml(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;
            // The ampersand is replaced first; otherwise the & in the entities added by the later
            // replacements would be escaped again. "a<b" becomes "a&lt;b", not "a&amp;lt;b".
            return input.Replace("&", "&amp;")
                        .Replace("<", "&lt;")
                        .Replace(">", "&gt;")
                        .Replace("\"", "&quot;")
                        .Replace("'", "&apos;");
        }
        private string BrushToHtmlHex(Brush brush, bool includeAlpha = true)
        {
            // A null brush is treated as transparent, which with alpha gives #00FFFFFF.
            if (brush == null) brush = Brushes.Transparent;

            // 仅支持 SolidColorBrush
            if (brush is SolidColorBrush solidBrush)
            {
                Color color = solidBrush.Color;
                if (includeAlpha)
                {
                    // Each channel becomes two uppercase hex digits: pure red at alpha 128 gives
                    // #80FF0000, or #FF0000 when alpha is left out.
                    return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
                }
                else
                {
                    return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
                }
            }
            else
            {
                throw new NotSupportedException("仅支持 SolidColorBrush 转换为 HTML 颜色。");
            }
        }
    }
}
