/*
 * Helpers for FlowDocument: they load and save its content as XAML strings, measure it, and set
 * its paragraph spacing. LoadXaml and GetXaml round-trip content through a TextRange covering the
 * whole document. The width and formatted-text helpers both walk the element-end sequence from
 * GetRunsAndParagraphs, where run ends carry text and any other end marks a line break.
 * SetFormattedTextLineHeight sets each paragraph's padding from the document's largest font size
 * and the paragraph's own largest font. Both of those sizes come from GetFont.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// FlowDocument扩展方法类
    /// </summary>
    public static class FlowDocumentExtensions
    {
        /// <summary>
        /// 载入XMAL 
        /// </summary>
        public static void LoadXaml(this FlowDocument doc, string sectionXaml)
        {
            // Null, empty or whitespace input leaves the document unchanged.
            if (!string.IsNullOrWhiteSpace(sectionXaml))
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(sectionXaml)))
                {
                    // The range spans the whole document, so Load replaces all existing content
                    // rather than adding to it.
                    TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
                    range.Load(stream, DataFormats.Xaml);
                }
            }
        }

        /// <summary>
        /// 获取XMAL 
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string GetXaml(this FlowDocument doc)
        {
            XmlDocument xmlDoc = new XmlDocument();
            string xamlContent = string.Empty;
            TextRange contentRange = new TextRange(doc.ContentStart, doc.ContentEnd);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                contentRange.Save(memoryStream, DataFormats.Xaml);
                memoryStream.Flush();
                // The stream is rewound after saving. Without this, the reader would start at the
                // end and return an empty string.
                memoryStream.Position = 0;
                xamlContent = new StreamReader(memoryStream).ReadToEnd();
            }

            // Removing the default namespace lets the plain XPath "//Paragraph" match. With the
            // namespace present, the XPath would need a namespace manager.
            xamlContent = xamlContent.Replace("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "");
            xmlDoc.LoadXml(xamlContent);
            foreach (XmlNode paragraph in xmlDoc.SelectNodes("//Paragraph"))
            {
                // A paragraph with no child nodes gets an empty Run element, so no Paragraph is
                // written out as a childless element.
                if (paragraph.ChildNodes.Count == 0)
                {
                    paragraph.AppendChild(xmlDoc.CreateElement("Run"));
                }
            }

            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// 获取最大宽度
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static double GetFormattedTextWidth(this FlowDocument doc)
        {
            // validate inputs
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            List<double> widthList = new List<double>();
            double widthSum = 0;
            // Elements arrive as their ends are reached. Each Run end adds its character widths to
            // the running line total. A Paragraph or LineBreak end closes the line and stores that
            // total. For example, runs "ab" (10+10) and "c" (8) followed by a paragraph end store
            // 28.
            foreach (TextElement element in GetRunsAndParagraphs(doc))
            {
                Run run = element as Run;
                if (run != null)
                {
                    // create formatted text from the run
                    Typeface typeface = new Typeface(run.FontFamily, run.FontStyle, run.FontWeight, run.FontStretch);
                    string text = run.Text;
                    for (int i = 0; i < text.Length; i++)
                    {
                        char ch = text[i];
                        // Each character is measured separately and the widths are summed, so
                        // spacing that depends on neighbouring characters is not counted.
                        FormattedText formattedText = new FormattedText(ch.ToString(), CultureInfo.InvariantCulture, run.FlowDirection,
                                                                       typeface, run.FontSize, run.Foreground);

                        widthSum += formattedText.WidthIncludingTrailingWhitespace;
                    }
                }
                else
                {
                    widthList.Add(widthSum);
                    widthSum = 0;
                }
            }

            // A document with no paragraph or line-break end has no stored totals, so the result
            // is 0 instead of Max throwing.
            return widthList.DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// 格式化文字
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static FormattedText GetFormattedText(this FlowDocument doc)
        {
            // validate inputs
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            // get the text from the text range
            string text = new TextRange(doc.ContentStart, doc.ContentEnd).Text;
            // create formatted text
            Typeface typeface = new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch);
            FormattedText formattedText = new FormattedText(text, CultureInfo.InvariantCulture, doc.FlowDirection,
                                                            typeface, doc.FontSize, doc.Foreground);

            //transfer various properties from the document to the formatted text.
            //use the lengths of the text to ensure the properties are applied to the
            //appropriate characters (even if crossing run boundaries).
            int length = 0;
            // length is the character offset into text, so each run's formatting lands on its own
            // characters.
            foreach (TextElement element in GetRunsAndParagraphs(doc))
            {
                Run run = element as Run;
                if (run != null)
                {
                    int runLength = run.Text.Length;
                    formattedText.SetFontFamily(run.FontFamily, length, runLength);
                    formattedText.SetFontSize(run.FontSize, length, runLength);
                    formattedText.SetFontStretch(run.FontStretch, length, runLength);
                    formattedText.SetFontStyle(run.FontStyle, length, runLength);
                    formattedText.SetFontWeight(run.FontWeight, length, runLength);
                    formattedText.SetForegroundBrush(run.Foreground, length, runLength);
                    formattedText.SetTextDecorations(run.TextDecorations, length, runLength);
                    length += runLength;
                }
                else
                {
                    // Paragraph and line-break ends add the length of a newline, to keep the
                    // offsets in step with the line separators in the TextRange text.
                    length += Environment.NewLine.Length;
                }
            }

            return formattedText;
        }

        /// <summary>
        /// 获取Run、Paragraph对象
        /// </summary>
        /// <param name="doc"></param>
        static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            // validate inputs
            if (doc == null)
            {
                throw new ArgumentNullException("flowDocument");
            }

            TextPointer position = doc.ContentStart;
            // Steps through every context position from start to end. Only element-end positions
            // yield anything, so an element is reported after its content, and a Run comes before
            // the Paragraph that holds it.
            while (position != null && position.CompareTo(doc.ContentEnd) <= 0)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd)
                {
                    Run run = position.Parent as Run;
                    if (run != null)
                    {
                        yield return run;
                    }
                    else
                    {
                        Paragraph paragraph = position.Parent as Paragraph;
                        if (paragraph != null)
                        {
                            yield return paragraph;
                        }
                        else
                        {
                            LineBreak lineBreak = position.Parent as LineBreak;
                            if (lineBreak != null)
                            {
                                yield return lineBreak;
                            }
                        }
                    }
                }

                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        /// <summary>
        /// 获取文本高度
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static double GetFormattedTextHeight(this FlowDocument doc)
        {
            // The character rectangle at the document end gives the bottom of the last line. The
            // last block's bottom padding is then added, and a NaN padding counts as 0.
            System.Windows.Rect rectFirst = doc.ContentEnd.GetCharacterRect(LogicalDirection.Forward);
            var padding = doc.Blocks.LastBlock.Padding;
            return rectFirst.Bottom + (double.IsNaN(padding.Bottom)? 0: padding.Bottom);
        }

        /// <summary>
        /// 设置行高
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mulLineHeight"></param>
        public static void SetFormattedTextLineHeight(this FlowDocument doc, double mulLineHeight)
        {
            double fontSize = 0;
            // fontSize becomes the largest font size found across all paragraphs. Every paragraph
            // is spaced against this value.
            GetParagraphFontSize(doc, out fontSize);

            foreach (Block block in doc.Blocks)
            {
                var paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    FontFamily fontFamily;
                    double paragraphFontSize = 0;
                    GetFont(paragraph, out fontFamily, out paragraphFontSize);

                    // baseLineHeight is the natural line height of the paragraph's largest font.
                    // baseOffsetY is the part of that height below the baseline.
                    var baseLineHeight = fontFamily.LineSpacing * paragraphFontSize;
                    double baseOffsetY = (fontFamily.LineSpacing - fontFamily.Baseline) * paragraphFontSize;
                    // The padding splits the extra height evenly above and below the line. For
                    // example, multiplier 1.5, largest size 20, paragraph size 20 and LineSpacing
                    // 1.2 give (30-24)/2 = 3 on each side. A negative result is clamped to 0.
                    var padding = Math.Max((mulLineHeight * fontSize - baseLineHeight) / 2, 0);

                    double paddingTop = padding;
                    double paddingBottom = padding;
                    // A paragraph smaller than the largest font moves space from bottom to top.
                    // For example, size 10, LineSpacing 1.2 and Baseline 0.9 give padding
                    // (30-12)/2 = 9, which becomes top 12 and bottom 6.
                    if (padding > 0 && paragraphFontSize < fontSize)
                    {
                        paddingTop = padding + baseOffsetY;
                        paddingBottom = Math.Max(padding - baseOffsetY, 0);
                    }

                    paragraph.Padding = new Thickness(0, paddingTop, 0, paddingBottom);
                    // The margin is zeroed so that line spacing comes only from the padding set
                    // above.
                    paragraph.Margin = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// 获取最大字号
        /// </summary>
        /// <param name="document"></param>
        /// <param name="fontSize"></param>
        static void GetParagraphFontSize(FlowDocument document, out double fontSize)
        {
            fontSize = document.FontSize;
            double maxFontSize = 0;
            foreach (Block block in document.Blocks)
            {
                var paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    FontFamily fontFamily;
                    double paragraphFontSize = 0;
                    GetFont(paragraph, out fontFamily, out paragraphFontSize);

                    if (maxFontSize < paragraphFontSize)
                    {
                        maxFontSize = paragraphFontSize;
                    }
                }
            }

            // Stays 0 when the document has no paragraphs.
            fontSize = maxFontSize;
        }

        /// <summary>
        /// 获取最大字号的Run
        /// </summary>
        /// <param name="graph"></param>
        /// <returns></returns>
        static void GetFont(Paragraph graph, out FontFamily family, out double fontsize)
        {
            // The paragraph's own family and size are used when it has no inlines. Otherwise the
            // first inline with the largest size supplies both. On a tie the earlier inline wins,
            // because the comparison is strict.
            family = graph.FontFamily;
            fontsize = graph.FontSize;
            double fontSize = 0;
            foreach (var item in graph.Inlines)
            {
                if (fontSize < item.FontSize)
                {
                    family = item.FontFamily;
                    fontSize = item.FontSize;
                    fontsize = fontSize;
                }
            }
        }
    }
}
