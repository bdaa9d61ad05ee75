/*
 * Turns a clip's saved HTML into edit models and measures HTML text. Converter loads the file and
 * makes a TextModel for each div whose class is exactly textBox, in document order. It then makes
 * an SVG model for each top-level svgPanel or svgelement div, and ToSvgModel recurses into nested
 * panels. Styles are read through HtmlStyle, so lengths lose their units and later declarations
 * win. CalcHtmlSize and CalcStickerHtmlSize measure text lines with WPF FormattedText through
 * Lines, and CanRenderText finds a font that has a glyph for a character.
 */
using HtmlAgilityPack;
using SelneTro.Models.Model.EditDataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.HtmlService
{
    /// <summary>
    /// Reads a clip's HTML: div.textBox (left/top in %, width/height in px, rotate) with text
    /// layers div.text, and div.svgPanel / div.svgelement (left/top/width/height in %).
    /// </summary>
    public class HtmlToXamlConverter : IHtmlToXamlConverter
    {
        /// <summary>
        /// The path starts with '.', so it can search under a given panel node; Converter drops the
        /// dot to search the whole document.
        /// </summary>
        private const string PanelXPath = ".//div[contains(@class, 'svgPanel') or contains(@class, 'svgelement')]";

        #region IHtmlToXamlConverter
        public IEnumerable<EditItemBase> Converter(string htmlPath)
        {
            var doc = new HtmlDocument();
            doc.Load(htmlPath);
            var items = new List<EditItemBase>();
            // The class attribute must equal textBox exactly. SelectNodes gives null when nothing
            // matches, which the loop condition handles.
            var textBoxes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            for (int i = 0; textBoxes != null && i < textBoxes.Count; i++)
            {
                // The position i becomes TextNo and also the fallback id text_i.
                items.Add(ToTextModel(textBoxes[i], i));
            }
            // Without its first character the path becomes "//div[...]", the same test applied
            // from the document root.
            var panels = doc.DocumentNode.SelectNodes("/" + PanelXPath.Substring(1));
            // Only panels with no panel ancestor are taken here. Nested panels are reached through
            // ToSvgModel, so each panel is modelled once.
            foreach (var panel in panels?.Where(p => !IsInPanel(p)) ?? Enumerable.Empty<HtmlNode>())
            {
                items.Add(ToSvgModel(panel));
            }
            return items;
        }

        public bool CanRenderText(string fontName, char c, out string realFontName)
        {
            realFontName = fontName;
            // A null font name is tried as Arial. When the requested family has the glyph,
            // realFontName keeps the requested name.
            if (HasGlyph(new FontFamily(fontName ?? "Arial"), c))
            {
                return true;
            }
            // Otherwise the first installed system family with the glyph is used. When none has
            // it, the method returns false and realFontName stays the requested name.
            var fallback = Fonts.SystemFontFamilies.FirstOrDefault(f => HasGlyph(f, c));
            realFontName = fallback?.Source ?? fontName;
            return fallback != null;
        }

        public Size CalcHtmlSize(string html)
        {
            double width = 0, height = 0;
            // Lines stack vertically: width is the widest line and height is the sum of line
            // heights. Example: lines of 100×20 and 80×24 give 100×44, and no lines give 0×0.
            foreach (var line in Lines(html, 1))
            {
                width = Math.Max(width, line.Width);
                height += line.Height;
            }
            return new Size(width, height);
        }

        public Tuple<double, Size> CalcStickerHtmlSize(string html, Size stickerSize, double rotate)
        {
            var size = CalcHtmlSize(html);
            // The HTML is parsed again here. fontSize is the largest font on any line, or 0 when
            // there are no lines.
            double fontSize = Lines(html, 1).Select(l => l.FontSize).DefaultIfEmpty(0).Max();
            // An empty size would make the bounds zero and the scale a division by zero, so the
            // unscaled values are returned.
            if (size.Width <= 0 || size.Height <= 0)
            {
                return Tuple.Create(fontSize, size);
            }
            double angle = rotate * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(angle)), sin = Math.Abs(Math.Sin(angle));
            // Bounding box of the rotated text. Example: a 100×20 text turned 90° gives a 20×100
            // box.
            double boundWidth = size.Width * cos + size.Height * sin;
            double boundHeight = size.Width * sin + size.Height * cos;
            // Uniform scale that fits the bounding box inside the sticker. A 200×50 sticker and a
            // 100×20 text at 0° give min(2, 2.5) = 2, so the font size and the text size are
            // doubled.
            double scale = Math.Min(stickerSize.Width / boundWidth, stickerSize.Height / boundHeight);
            return Tuple.Create(fontSize * scale, new Size(size.Width * scale, size.Height * scale));
        }
        #endregion

        #region models
        private static TextModel ToTextModel(HtmlNode textBox, int textNo)
        {
            var boxStyle = HtmlStyle.Parse(textBox.GetAttributeValue("style", ""));
            // The first descendant whose class contains "text" carries the font; without one, the
            // box itself is read.
            var layer = textBox.SelectSingleNode(".//div[contains(@class, 'text')]") ?? textBox;
            var layerStyle = HtmlStyle.Parse(layer.GetAttributeValue("style", ""));
            // transform is used first and -webkit-transform only when transform is absent.
            // scale(1.2) gives ScaleX and ScaleY of 1.2, scale(1.2, 1.5) gives 1.2 and 1.5, and no
            // scale gives 1 and 1.
            var scale = HtmlStyle.Function(layerStyle.Get("transform", layerStyle.Get("-webkit-transform")), "scale");
            // Left and Top keep the box's percent numbers and Width and Height its pixel numbers,
            // all without units. Line height defaults to 1.2, the font to Arial, and the size to
            // 130.
            return new TextModel
            {
                ID = textBox.GetAttributeValue("id", $"text_{textNo}"),
                TextNo = textNo,
                Index = (int)HtmlStyle.Number(boxStyle.Get("z-index")),
                Left = HtmlStyle.Number(boxStyle.Get("left")),
                Top = HtmlStyle.Number(boxStyle.Get("top")),
                Width = HtmlStyle.Number(boxStyle.Get("width")),
                Height = HtmlStyle.Number(boxStyle.Get("height")),
                Rotate = Rotation(boxStyle),
                ScaleX = scale.Length > 0 ? scale[0] : 1,
                ScaleY = scale.Length > 1 ? scale[1] : scale.Length > 0 ? scale[0] : 1,
                LineHeight = HtmlStyle.Number(layerStyle.Get("line-height", "1.2")),
                FontFamily = layerStyle.Get("font-family", "Arial").Trim('\'', '"'),
                FontSize = HtmlStyle.Number(layerStyle.Get("font-size", "130px")),
                InitialStyle = layer.GetAttributeValue("style", ""),
                SectionContent = SectionConverter.ToXaml(layer)
            };
        }

        /// <summary>A panel holding panels is a group, one with SVG shapes a box, else a plain item.</summary>
        private static EditItemBase ToSvgModel(HtmlNode panel)
        {
            var style = HtmlStyle.Parse(panel.GetAttributeValue("style", ""));
            // Only direct child panels are kept: a descendant panel counts when its nearest panel
            // ancestor is this panel, so grandchildren go into the child's own group.
            var children = panel.SelectNodes(PanelXPath)?.Where(p => p.Ancestors("div").FirstOrDefault(IsPanel) == panel).ToList();
            if (children != null && children.Count > 0)
            {
                // Each child is built by the same method, so the nesting depth follows the HTML.
                var group = new SvgGroupModel { SvgItemList = children.Select(ToSvgModel).ToList() };
                Place(group, panel, style);
                return group;
            }
            // Shapes come from the first svg under the panel, and elements ToShape does not handle
            // are dropped. A panel with neither child panels nor shapes becomes a plain item.
            var shapes = panel.SelectSingleNode(".//svg")?.Descendants().Select(ToShape).Where(s => s != null).ToList();
            if (shapes != null && shapes.Count > 0)
            {
                var box = new SvgBoxModel
                {
                    SvgItemList = shapes,
                    Margin_Left = HtmlStyle.Number(style.Get("margin-left")),
                    Margin_Top = HtmlStyle.Number(style.Get("margin-top")),
                    Margin_Right = HtmlStyle.Number(style.Get("margin-right")),
                    Margin_Bottom = HtmlStyle.Number(style.Get("margin-bottom"))
                };
                Place(box, panel, style);
                return box;
            }
            var item = new SvgItemModel();
            Place(item, panel, style);
            return item;
        }

        /// <summary>Common placement; width and height become ratios of the clip (percent / 100).</summary>
        private static void Place(dynamic model, HtmlNode panel, List<KeyValuePair<string, string>> style)
        {
            // model is dynamic so the three SVG model types share this code. Binding happens at
            // run time, so every type passed in needs each property set here.
            var skew = HtmlStyle.Function(style.Get("transform"), "skew");
            model.ID = panel.GetAttributeValue("id", string.Empty);
            model.Index = (int)HtmlStyle.Number(style.Get("z-index"));
            model.Left = HtmlStyle.Number(style.Get("left"));
            model.Top = HtmlStyle.Number(style.Get("top"));
            // Example: width:50% gives 0.5. Left and Top are not divided.
            model.Width = HtmlStyle.Number(style.Get("width")) / 100;
            model.Height = HtmlStyle.Number(style.Get("height")) / 100;
            model.Rotate = Rotation(style);
            model.SkewX = skew.Length > 0 ? skew[0] : 0;
            model.SkewY = skew.Length > 1 ? skew[1] : 0;
            // An absent opacity means fully opaque; "0.5" gives 0.5.
            model.Opacity = style.Get("opacity") == null ? 1 : HtmlStyle.Number(style.Get("opacity"));
            // background is used before background-color; the result is null when both are absent.
            model.Background = style.Get("background", style.Get("background-color"));
        }

        private static SvgItemBase ToShape(HtmlNode node)
        {
            // A missing attribute reads as "0", and units are dropped.
            double Attr(string name) => HtmlStyle.Number(node.GetAttributeValue(name, "0"));
            SvgItemBase shape;
            switch (node.Name)
            {
                case "rect":
                    shape = new SvgRectModel { X = Attr("x"), Y = Attr("y"), Width = Attr("width"), Height = Attr("height"), StrokeWidth = Attr("stroke-width") };
                    break;
                case "circle":
                    // Circle values are truncated to integers: cx="10.7" gives 10.
                    shape = new SvgCircleModel { X = (int)Attr("cx"), Y = (int)Attr("cy"), Radius = (int)Attr("r"), StrokeWidth = Attr("stroke-width") };
                    break;
                case "path":
                    shape = new SvgPathModel { Data = node.GetAttributeValue("d", string.Empty), StrokeWidth = Attr("stroke-width") };
                    break;
                default:
                    // Any other element (g, defs, text and the like) gives null, which the caller
                    // filters out.
                    return null;
            }
            // fill and stroke stay null when the attribute is absent.
            shape.Fill = node.GetAttributeValue("fill", null);
            shape.Stroke = node.GetAttributeValue("stroke", null);
            return shape;
        }

        private static double Rotation(List<KeyValuePair<string, string>> style)
        {
            // Only the first argument of rotate() is read, so rotate(30deg) gives 30; no rotate
            // gives 0.
            var rotate = HtmlStyle.Function(style.Get("transform", style.Get("-webkit-transform")), "rotate");
            return rotate.Length > 0 ? rotate[0] : 0;
        }

        private static bool IsPanel(HtmlNode node)
        {
            var css = node.GetAttributeValue("class", "");
            // A substring test, so any class name containing one of these words counts.
            return css.Contains("svgPanel") || css.Contains("svgelement");
        }

        private static bool IsInPanel(HtmlNode node)
        {
            return node.Ancestors("div").Any(IsPanel);
        }
        #endregion

        #region measuring
        private class Line
        {
            public double Width;
            public double Height;
            public double FontSize;
        }

        /// <summary>Lines (div or p) of the HTML with their measured size, fonts scaled by scale.</summary>
        private IEnumerable<Line> Lines(string html, double scale)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html ?? string.Empty);
            // Only innermost blocks count as lines: a div or p with no div or p inside it. Outer
            // wrappers are skipped, so their text is not measured a second time.
            var lines = doc.DocumentNode.Descendants().Where(n => (n.Name == "div" || n.Name == "p") && !n.Descendants("div").Any() && !n.Descendants("p").Any());
            foreach (var line in lines)
            {
                var result = new Line();
                // A line without spans is measured as a whole. Otherwise each span adds its width,
                // and the tallest span sets the line height.
                foreach (var span in line.Descendants("span").DefaultIfEmpty(line))
                {
                    // Defaults apply when no ancestor sets a value: 16px and Arial.
                    var css = Inherited(span);
                    double size = HtmlStyle.Number(css.Get("font-size", "16px")) * scale;
                    // Entities are decoded and non-breaking spaces become plain spaces before
                    // measuring.
                    var text = System.Net.WebUtility.HtmlDecode(span.InnerText).Replace('\u00A0', ' ');
                    var typeface = new Typeface(new FontFamily(css.Get("font-family", "Arial").Trim('\'', '"')),
                        css.Get("font-style") == "italic" ? FontStyles.Italic : FontStyles.Normal,
                        css.Get("font-weight") == "bold" ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
                    var formatted = new FormattedText(text.Length == 0 ? " " : text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, size, Brushes.Black, 1.0);
                    string lh = css.Get("line-height");
                    // An absent or "normal" line-height uses the font's own height, a px value is
                    // scaled, and a bare number multiplies the font size: 1.5 at 20px gives 30.
                    double lineHeight = lh == null || lh == "normal" ? formatted.Height : lh.EndsWith("px") ? HtmlStyle.Number(lh) * scale : HtmlStyle.Number(lh) * size;
                    result.Width += text.Length == 0 ? 0 : formatted.WidthIncludingTrailingWhitespace;
                    result.Height = Math.Max(result.Height, lineHeight);
                    result.FontSize = Math.Max(result.FontSize, size);
                }
                yield return result;
            }
        }

        /// <summary>Style of a node with the inherited text properties of its ancestors.</summary>
        private static List<KeyValuePair<string, string>> Inherited(HtmlNode node)
        {
            var css = new List<KeyValuePair<string, string>>();
            // Ancestors are walked from the root down, so a deeper Set overwrites an outer value
            // and the nearest declaration wins.
            foreach (var element in node.AncestorsAndSelf().Reverse())
            {
                foreach (var pair in HtmlStyle.Parse(element.GetAttributeValue("style", "")))
                {
                    css.Set(pair.Key, pair.Value);
                }
            }
            return css;
        }

        private static bool HasGlyph(FontFamily family, char c)
        {
            foreach (var typeface in family.GetTypefaces())
            {
                // A family has the glyph when any of its typefaces maps the character. Typefaces
                // that give no glyph typeface are passed over.
                if (typeface.TryGetGlyphTypeface(out var glyph) && glyph.CharacterToGlyphMap.ContainsKey(c))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
