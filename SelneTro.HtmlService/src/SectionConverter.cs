/*
 * Converts the text of a text layer between HTML line markup and a XAML flow Section string, in
 * both directions. ToXaml reads the layer's style as defaults, turns each innermost div into a
 * Paragraph and each span into a Run, and maps CSS font properties to XAML attributes through
 * AddFont. ToHtml goes the other way, building div and span nodes inside the caller's HtmlDocument
 * and mapping XAML attributes back to CSS through CssOf. Spaces survive the trip as &nbsp; in HTML
 * and plain spaces in XAML.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SelneTro.HtmlService
{
    /// <summary>
    /// Text of a text layer: HTML lines (div per line, span per run) to a XAML Section and back.
    /// </summary>
    internal static class SectionConverter
    {
        /// <summary>
        /// WPF presentation namespace, so the Section and its children are XAML flow elements.
        /// </summary>
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>XAML Section of the layer's lines; the layer's own style gives the defaults.</summary>
        public static string ToXaml(HtmlNode textLayer)
        {
            var layerStyle = HtmlStyle.Parse(textLayer.GetAttributeValue("style", ""));
            // xml:space="preserve" keeps leading, trailing and repeated spaces in Run text, which
            // Text turns from no-break spaces into plain ones.
            var section = new XElement(Presentation + "Section", new XAttribute(XNamespace.Xml + "space", "preserve"));
            AddFont(section, layerStyle);
            // Only innermost divs become lines. A div that wraps other divs would otherwise repeat
            // their text: layer > div > (div "a", div "b") gives two paragraphs, not three.
            var lines = textLayer.Descendants("div").Where(d => !d.Descendants("div").Any()).ToList();
            if (lines.Count == 0)
            {
                // A layer with no div at all is read as one line of its own.
                lines.Add(textLayer);
            }
            foreach (var line in lines)
            {
                var lineStyle = HtmlStyle.Parse(line.GetAttributeValue("style", ""));
                var paragraph = new XElement(Presentation + "Paragraph");
                // The line's text-align wins over the layer's; "CENTER" becomes TextAlignment
                // "Center".
                var align = lineStyle.Get("text-align", layerStyle.Get("text-align"));
                if (!string.IsNullOrEmpty(align))
                {
                    paragraph.SetAttributeValue("TextAlignment", char.ToUpperInvariant(align[0]) + align.Substring(1).ToLowerInvariant());
                }
                AddFont(paragraph, lineStyle);
                var spans = line.Descendants("span").ToList();
                foreach (var span in spans)
                {
                    var run = new XElement(Presentation + "Run", Text(span));
                    AddFont(run, HtmlStyle.Parse(span.GetAttributeValue("style", "")));
                    paragraph.Add(run);
                }
                // A line without spans becomes one Run holding the line's whole text, with no
                // run-level font.
                if (spans.Count == 0)
                {
                    paragraph.Add(new XElement(Presentation + "Run", Text(line)));
                }
                section.Add(paragraph);
            }
            // Written without formatting, so no whitespace is added between elements.
            return section.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>HTML lines (div per Paragraph, span per Run) of a XAML Section.</summary>
        public static IEnumerable<HtmlNode> ToHtml(string sectionXaml, HtmlDocument doc)
        {
            // Throws on malformed XAML.
            var section = XElement.Parse(sectionXaml);
            // Paragraphs are matched by local name, so any namespace or prefix is accepted.
            // Paragraphs nested at any depth are picked up.
            foreach (var paragraph in section.Descendants().Where(e => e.Name.LocalName == "Paragraph"))
            {
                var line = doc.CreateElement("div");
                var lineStyle = CssOf(paragraph);
                // "Center" becomes CSS "text-align:center".
                var align = (string)paragraph.Attribute("TextAlignment");
                if (align != null)
                {
                    lineStyle.Set("text-align", align.ToLowerInvariant());
                }
                line.SetAttributeValue("style", lineStyle.ToText());
                foreach (var run in paragraph.Descendants().Where(e => e.Name.LocalName == "Run"))
                {
                    var span = doc.CreateElement("span");
                    span.SetAttributeValue("style", CssOf(run).ToText());
                    // Spaces become &nbsp; so that runs of spaces are not collapsed by HTML.
                    // Text() turns them back into plain spaces when reading.
                    span.InnerHtml = WebUtility.HtmlEncode(run.Value).Replace(" ", "&nbsp;");
                    line.AppendChild(span);
                }
                // The nodes are created lazily as the caller enumerates. They belong to doc but
                // are not attached until the caller appends them.
                yield return line;
            }
        }

        #region private
        /// <summary>
        /// InnerText still holds entities, so they are decoded here. "&amp;nbsp;" gives U+00A0,
        /// which is then made a plain space.
        /// </summary>
        private static string Text(HtmlNode node)
        {
            return WebUtility.HtmlDecode(node.InnerText).Replace('\u00A0', ' ');
        }

        /// <summary>
        /// Writes only the properties present in css, so missing ones are inherited from the parent
        /// element.
        /// </summary>
        private static void AddFont(XElement element, List<KeyValuePair<string, string>> css)
        {
            var family = css.Get("font-family");
            if (!string.IsNullOrEmpty(family))
            {
                // Quotes around the family are dropped: "'Arial'" becomes Arial.
                element.SetAttributeValue("FontFamily", family.Trim('\'', '"'));
            }
            if (css.Get("font-size") != null)
            {
                element.SetAttributeValue("FontSize", HtmlStyle.Format(HtmlStyle.Number(css.Get("font-size"))));
            }
            var color = HtmlStyle.ToXamlColor(css.Get("color"));
            if (color != null)
            {
                element.SetAttributeValue("Foreground", color);
            }
            var weight = css.Get("font-weight");
            if (weight != null)
            {
                // "bold" or a numeric weight of 600 or more gives Bold; "500" gives Normal.
                element.SetAttributeValue("FontWeight", weight == "bold" || HtmlStyle.Number(weight) >= 600 ? "Bold" : "Normal");
            }
            var style = css.Get("font-style");
            if (style != null)
            {
                // Only "italic" maps to Italic; any other value, such as "oblique", gives Normal.
                element.SetAttributeValue("FontStyle", style == "italic" ? "Italic" : "Normal");
            }
        }

        /// <summary>
        /// Inverse of AddFont. The family is quoted, the size gets "px", the weight is reduced to
        /// bold or normal, and the style is lowercased.
        /// </summary>
        private static List<KeyValuePair<string, string>> CssOf(XElement element)
        {
            var css = new List<KeyValuePair<string, string>>();
            if (element.Attribute("FontFamily") != null)
            {
                // Quoting keeps family names with spaces as one CSS value. AddFont strips the
                // quotes again.
                css.Set("font-family", "'" + (string)element.Attribute("FontFamily") + "'");
            }
            if (element.Attribute("FontSize") != null)
            {
                css.Set("font-size", HtmlStyle.Format(HtmlStyle.Number((string)element.Attribute("FontSize"))) + "px");
            }
            var color = HtmlStyle.ToCssColor((string)element.Attribute("Foreground"));
            if (color != null)
            {
                css.Set("color", color);
            }
            if (element.Attribute("FontWeight") != null)
            {
                css.Set("font-weight", ((string)element.Attribute("FontWeight")).ToLowerInvariant() == "bold" ? "bold" : "normal");
            }
            if (element.Attribute("FontStyle") != null)
            {
                css.Set("font-style", ((string)element.Attribute("FontStyle")).ToLowerInvariant());
            }
            return css;
        }
        #endregion
    }
}
