/*
 * Defines the HTML nodes that HtmlDocument builds and the markup each one writes. A div writes
 * font family, alignment, font style and line height, then each child's markup inside it. A span
 * writes font family, size, style and weight, then its HTML-escaped text. A Section div is also
 * absolutely positioned, and its wrapping depends on the sticker flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Net;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    /// <summary>
    /// Html元素对象
    /// </summary>
    internal class HtmlElement
    {
        public string Name { get;set; }
        public string Background { get; set; }
        public string FontFamily  { get; set; }
        public string Foreground { get; set; }
        public double FontSize { get; set; }
        public string TextAlignment { get; set; }
        public string FontStyle { get; set; }
        public string FontWeight { get; set; }
        public double LineHeight { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Holds the nested nodes; a div writes them in list order.
        /// </summary>
        public List<HtmlElement> Childs { get; set; } = new List<HtmlElement>();
    }

    /// <summary>
    /// HTML文档的DIV容器，当作图层
    /// </summary>
    internal class HtmlDivElement : HtmlElement
    {
        public bool IsStickerHtm { get;set; }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Name =="Section")
            {
                // Only a Section div gets the fixed id and the absolute positioning, so every
                // section div in one document carries the same id.
                builder.Append("<div id=\"text-0\" style=\"position : absolute; resize : none;background-color : transparent;  min-width : 1px; min-height : 1px;");
                if (IsStickerHtm)
                {
                    builder.Append("white-space: pre-wrap;");
                }
                else
                {
                    builder.Append("white-space: pre;");
                }
            }
            else
            {
                builder.Append("<div style=\"");
            }

            builder.Append("font-family:'").Append(FontFamily).Append("';");
            // line-height: normal is always written first; a later line-height in the same style
            // overrides it, because in CSS the last declaration wins.
            builder.Append("line-height:").Append("normal;");
            builder.Append("text-align:").Append(TextAlignment).Append(";");
            builder.Append("font-style:").Append(FontStyle).Append(";");
            // The multiplier is written without a unit. A value from 1 to 1.5 gives normal, 1.8
            // gives "line-height:1.8;", and 0 or below adds nothing after the first declaration.
            if (LineHeight >= 1 && LineHeight <= 1.5)
            {
                builder.Append("line-height:").Append("normal").Append(";");
            }
            else if (LineHeight > 0)
            {
                builder.Append("line-height:").Append(LineHeight.ToString(CultureInfo.InvariantCulture)).Append(";");
            }

            // The div writes no font-size, colour or weight; the spans carry those values.
            builder.Append("\">");
            foreach (HtmlElement childEle in Childs)
            {
                builder.Append(childEle.ToString());
            }
            builder.Append("</div>");
            return builder.ToString();
        }
    }

    /// <summary>
    /// HTMl的SPAN元素，当作文本块
    /// </summary>
    internal class HtmlSpanElement : HtmlElement
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<span style=\"");
            builder.Append("font-family:'").Append(FontFamily).Append("';");
            // The number is formatted with the invariant culture, so under any culture
            // 12.5 becomes "12.5px".
            builder.Append("font-size:").Append(FontSize.ToString(CultureInfo.InvariantCulture)).Append("px;");
            builder.Append("font-style:").Append(FontStyle).Append(";");
            // The enum name is lower-cased for CSS, so Bold becomes bold and Normal becomes
            // normal.
            builder.Append("font-weight:").Append(FontWeight.ToLower()).Append(";");
            builder.Append("\">");
            if (!string.IsNullOrEmpty(Text))
            {
                // The text is inserted with HTML escaping.
                builder.Append(WebUtility.HtmlEncode(Text));
            }
            builder.Append("</span>");
            return builder.ToString();
        }
    }
}
