/*
 * Measures and adjusts WPF FlowDocument text so its size matches how the same text renders on a
 * canvas. Loaded section XAML replaces the document's blocks. Width comes from measuring every
 * character of each Run with FormattedText, summing per line and taking the widest line. Height
 * comes from the character rectangle at the content end plus the last paragraph's bottom padding.
 * Line height becomes paragraph padding derived from each paragraph's largest inline font, and
 * both height and line-height code read paragraphs through GetParagraphs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using SelneTro.HtmlService;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit {
    public static class FlowDocumentExtensions {
        /// <summary>
        /// Replaces the whole document content with the single section parsed from the XAML string,
        /// so any earlier blocks are discarded.
        /// </summary>
        public static void LoadSectionXaml(this FlowDocument doc, string sectionXaml) {

            Section section = System.Windows.Markup.XamlReader.Parse(sectionXaml) as Section;
            doc.Blocks.Clear();
            doc.Blocks.Add((Block)section);

        }
        /// <summary>
        /// 获取富文本宽
        /// 这种方式算出来的宽高正好和Canvas上文本Render后得到的一样，减轻了计算误差减少新增Padding的需求
        /// </summary>
        /// <param name="doc">要测量的FlowDocument</param>
        public static double GetFormattedTextWidth(this FlowDocument doc, IHtmlToXamlConverter _htmlToXamlConverter) {
            if (doc == null)
                throw new ArgumentNullException("flowDocument");
            // list holds one width per finished line, while totalWidth accumulates the line
            // currently being walked.
            var list = new System.Collections.Generic.List<double>();
            double totalWidth = 0;
            foreach (var element in GetRunsAndParagraphs(doc)) {
                if (element is Run) {
                    var text = (element as Run).Text;
                    for (int i = 0; i < text.Length; i++) {
                        char c = text[i];
                        string source = (element as Run).FontFamily.Source;
                        string source2;
                        // Each character uses the run's font unless the converter returns true, in
                        // which case the family name it reports through source2 measures that
                        // character instead.
                        if (_htmlToXamlConverter.CanRenderText((element as Run).FontFamily.Source, c, out source2)) {
                            source = source2;
                        }
                        Typeface typeface = new Typeface(new FontFamily(source), (element as Run).FontStyle, (element as Run).FontWeight, (element as Run).FontStretch);
                        FormattedText formatted = new FormattedText(c.ToString(), CultureInfo.InvariantCulture, (element as Run).FlowDirection, typeface, (element as Run).FontSize, (element as Run).Foreground);
                        // Characters are measured one at a time and summed, including trailing
                        // whitespace so spaces at a line end still count toward the width.
                        totalWidth += formatted.WidthIncludingTrailingWhitespace;
                    }
                } else {
                    // A Paragraph or LineBreak end closes the current line; runs "ab", a
                    // LineBreak, then "c" before the paragraph end give two entries:
                    // width(a)+width(b) and width(c).
                    list.Add(totalWidth);
                    totalWidth = 0;
                }
            }
            // The widest line is returned; a document that yields no line ends returns 0.
            return list.DefaultIfEmpty(0).Max();
        }
        /// <summary>
        /// Yields elements in document order as the walk reaches their closing tag, so a
        /// paragraph's runs always come before the paragraph itself; element types other than Run,
        /// Paragraph and LineBreak are skipped.
        /// </summary>
        private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc) {
            if (doc == null)
                throw new ArgumentNullException("flowDocument");
            TextPointer position = doc.ContentStart;
            while (position != null && position.CompareTo(doc.ContentEnd) <= 0) {
                // When the next symbol is an element end, the pointer sits inside that element, so
                // Parent is the element being closed.
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd) {
                    Run run = position.Parent as Run;
                    if (run != null)
                        yield return run;
                    else {
                        Paragraph paragraph = position.Parent as Paragraph;
                        if (paragraph != null)
                            yield return paragraph;
                        else {
                            LineBreak linebreak = position.Parent as LineBreak;
                            if (linebreak != null)
                                yield return linebreak;
                        }
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }
        public static double GetFormattedTextHeight(this FlowDocument doc) {
            var endCharRect = doc.ContentEnd.GetCharacterRect(LogicalDirection.Forward);
            var list = doc.GetParagraphs();
            if (!list.Any()) {
                return endCharRect.Bottom;
            }
            // Only the last paragraph's bottom padding is added because it lies below the final
            // character; a NaN padding counts as 0.
            var padding = list.LastOrDefault().Padding;
            return endCharRect.Bottom + (double.IsNaN(padding.Bottom) ? 0 : padding.Bottom);
        }
        /// <summary>
        /// 设置lineheight
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mulLineHeight"></param>
        public static void SetFormattedTextLineHeight(this FlowDocument doc, double mulLineHeight) {
            double fontsize;
            double basefont;
            foreach (var paragraph in doc.GetParagraphs()) {
                if (paragraph == null) {
                    continue;
                }
                FontFamily family;
                GetFont(paragraph, out family, out fontsize);
                // Natural line height of the largest font; with LineSpacing 1.2, size 10 and
                // mulLineHeight 1.5 it is 12, and the padding becomes (15 - 12) / 2 = 1.5 top and
                // bottom.
                var dnHeight = family.LineSpacing * fontsize;
                var dnDownHeight = (family.LineSpacing - family.Baseline) * fontsize;

                basefont = fontsize;
                // Clamped at 0 so a multiplier below the font's natural spacing never produces
                // negative padding.
                var topmargin = Math.Max((mulLineHeight * basefont - dnHeight) / 2, 0);
                double top = topmargin;
                double bottom = topmargin;
                if (topmargin > 0) {
                    if (fontsize < basefont) {
                        //补行距都是下求余 所以下边距较大
                        top = topmargin + dnDownHeight;
                        bottom = Math.Max(topmargin - dnDownHeight, 0);
                    }
                }
                paragraph.Padding = new Thickness(0, top, 0, bottom);
                // Margins are cleared so the spacing between paragraphs comes from the padding
                // alone.
                paragraph.Margin = new Thickness(0);
            }
        }


        /// <summary>
        /// 获取paragraph
        /// </summary>
        /// <returns></returns>
        public static List<Paragraph> GetParagraphs(this FlowDocument doc) {
            // Top-level paragraphs are used first; if there are none but blocks exist, only the
            // first Section's paragraphs are returned, matching the layout LoadSectionXaml
            // produces.
            var paragraphlist = doc.Blocks.OfType<Paragraph>().ToList();
            if (!paragraphlist.Any() && doc.Blocks.Count() > 0) {
                paragraphlist = doc.Blocks.OfType<Section>().FirstOrDefault().Blocks.OfType<Paragraph>().ToList();
            }
            return paragraphlist;
        }
        /// <summary>
        /// 获取最大字体
        /// </summary>
        /// <param name="graph"></param>
        private static void GetFont(Paragraph graph, out FontFamily family, out double fontsize) {
            // Starts from the paragraph's own font, then takes the inline with the strictly
            // largest size, keeping the earliest on ties; inline sizes 12, 16, 16 give the second
            // inline's family and 16.
            family = graph.FontFamily;
            fontsize = graph.FontSize;
            double font = 0;
            foreach (var inline in graph.Inlines) {
                if (font < inline.FontSize) {
                    family = inline.FontFamily;
                    font = inline.FontSize;
                    fontsize = font;
                }
            }
        }
    }
}
