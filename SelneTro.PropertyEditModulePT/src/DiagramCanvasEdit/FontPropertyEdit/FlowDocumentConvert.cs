/*
 * Converts a WPF FlowDocument into a three-level tree of XamlElement nodes (Section, Paragraph,
 * Run), and from there into HTML that the IHtmlToXamlConverter service, looked up from the
 * application, can measure. FlowDocumentToXamlDocument builds that tree in every case, then pads
 * it with default elements so it has at least one section, paragraph and run. HtmlDocument wraps
 * the tree for the HTML form, and XamlDocument.ToString gives the XAML form. Every Run is split
 * into one element per character, and section and paragraph font sizes are replaced by the largest
 * run size beneath them.
 */
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal class FlowDocumentConvert
    {
        /// <summary>
        /// Result holder pairing a font size with a text width and height.
        /// </summary>
        public class StickerFontStyle
        {
            public double FontSize { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
        }

        /// <summary>
        /// 计算流文档的宽高
        /// </summary>
        /// <returns></returns>
        public static Size CalcDocumentSize(FlowDocument doc,double lineHeight)
        {
            Size result = new Size(0, 0);
            // Non-sticker HTML uses white-space: pre, so lines are measured without wrapping.
            string html = FlowDocumentToHtml(doc, lineHeight,false).ToString();

            // The service is looked up on each call, and the lookup sits outside the try block.
            IHtmlToXamlConverter htmlService = System.Windows.Application.Current.GetService<IHtmlToXamlConverter>();
            // If measuring throws, the exception is caught here and the method returns a 0 by 0
            // size.
            try
            {
                result = htmlService.CalcHtmlSize(html);
            }
            catch(Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// 计算标签的html试纯的宽高与字体大小
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static void CalcStickerHtmlSize(FlowDocument doc,Size stickerSize, double lineHeight,double rotate,out StickerFontStyle htmlStyle, out StickerFontStyle wpfStyle)
        {
            //计算文本块的大小
            string html = FlowDocumentToHtml(doc, lineHeight,true).ToString();

            wpfStyle = new StickerFontStyle { FontSize = 0, Width = 0, Height = 0 };
            // htmlStyle stays null when the measurement throws, so callers have to check it before
            // use.
            htmlStyle = null;
            IHtmlToXamlConverter htmlService = System.Windows.Application.Current.GetService<IHtmlToXamlConverter>();
            try
            {
                // Sticker HTML uses white-space: pre-wrap and is measured against the sticker size
                // and rotation; the first tuple item is taken as the font size and the second as
                // the text size.
                var valueTuple = htmlService.CalcStickerHtmlSize(html,stickerSize,rotate);
                double fontSize = valueTuple.Item1;
                Size textSize = valueTuple.Item2;
                htmlStyle = new StickerFontStyle { FontSize = fontSize, Width = textSize.Width, Height = textSize.Height };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 流文档生成html
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static HtmlDocument FlowDocumentToHtml(FlowDocument doc,double lineHeight, bool isStickerHtm= true)
        {
            // The HTML is built from the padded XAML tree, so the default section, paragraph and
            // run also appear in the HTML output.
            var xamlDoc = FlowDocumentToXamlDocument(doc);
            var htmlDoc = new HtmlDocument(xamlDoc, lineHeight, isStickerHtm);
            return htmlDoc;
        }

        /// <summary>
        /// 生成第一区块
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="section"></param>
        private static void FillSectionXaml(XamlDocument document, Section section)
        {
            // maxFontSize tracks the largest Run size across the whole section and is written back
            // to the section once every block is done.
            double maxFontSize = 0;
            XamlElement xamlSection = new XamlElement
            {
                Name = "Section",
                XmlSpace = "preserve",
                Background = section.Background,
                FontFamily = section.FontFamily,
                Foreground = section.Foreground,
                FontSize = section.FontSize,
                TextAlignment = section.TextAlignment,
                FontStyle = section.FontStyle,
                FontWeight = section.FontWeight,

            };
            document.Elements.Add(xamlSection);
            // Only Paragraph blocks directly inside the section are converted; other block types
            // are skipped.
            foreach (Block block in section.Blocks)
            {
                Paragraph paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    double maxFontSizeInRow = 0;
                    XamlElement xamlPara = new XamlElement
                    {
                        Name = "Paragraph",
                        Background = paragraph.Background,
                        FontFamily = paragraph.FontFamily,
                        Foreground = paragraph.Foreground,
                        FontSize = paragraph.FontSize,
                        TextAlignment = paragraph.TextAlignment,
                        FontStyle = paragraph.FontStyle,
                        FontWeight = paragraph.FontWeight,
                    };
                    xamlSection.Childs.Add(xamlPara);
                    // Only Run inlines are read, so other inline kinds contribute neither text nor
                    // font size.
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Run run)
                        {
                            if (run.FontSize > maxFontSize)
                            {
                                maxFontSize = run.FontSize;
                            }
                            if (run.FontSize > maxFontSizeInRow)
                            {
                                maxFontSizeInRow = run.FontSize;
                            }
                            string text = run.Text;
                            // Each character becomes its own Run, because XamlElement.FontName
                            // checks only the first character of Text when picking a rendering
                            // font. A run "ab" therefore gives two elements, "a" and "b", with the
                            // same style.
                            for (int i = 0; i < text.Length; i++)
                            {
                                char c = text[i];
                                XamlElement xamlRun = new XamlElement
                                {
                                    Name = "Run",
                                    Background = run.Background,
                                    FontFamily = run.FontFamily,
                                    Foreground = run.Foreground,
                                    FontSize = run.FontSize,
                                    FontStyle = run.FontStyle,
                                    FontWeight = run.FontWeight,
                                    Text = Convert.ToString(c)
                                };
                                xamlPara.Childs.Add(xamlRun);
                            }
                        }
                    }
                    // A paragraph without any Run gets one Run holding a single space in the
                    // paragraph's style, so the paragraph still has content.
                    if (xamlPara.Childs.Count == 0)
                    {
                        XamlElement xamlRun = new XamlElement
                        {
                            Name = "Run",
                            Background = paragraph.Background,
                            FontFamily = paragraph.FontFamily,
                            Foreground = paragraph.Foreground,
                            FontSize = paragraph.FontSize,
                            FontStyle = paragraph.FontStyle,
                            FontWeight = paragraph.FontWeight,
                            Text = " "
                        };
                        xamlPara.Childs.Add(xamlRun);
                    }
                    // The paragraph's size becomes the largest run size in it, so runs of 12 and
                    // 20 give 20. The section then gets the largest size over all its paragraphs,
                    // so with a second paragraph at 16 it stays at 20.
                    xamlPara.FontSize = maxFontSizeInRow;
                }
            }
            xamlSection.FontSize = maxFontSize;
        }

        /// <summary>
        /// 生成第一无区块的段落
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="section"></param>
        private static XamlElement FillParagraphXaml(XamlDocument document, Paragraph paragraph, XamlElement xamlSection)
        {
            // Adds one paragraph to a shared section. The section passed in is the one returned by
            // the previous call, or null for the first paragraph.
            double maxFontSize = 0;
            if (xamlSection == null)
            {
                // The first paragraph creates the section from its own style and adds it to the
                // document; later paragraphs add to that same section.
                xamlSection = new XamlElement
                {
                    Name = "Section",
                    XmlSpace = "preserve",
                    Background = paragraph.Background,
                    FontFamily = paragraph.FontFamily,
                    Foreground = paragraph.Foreground,
                    FontSize = paragraph.FontSize,
                    TextAlignment = paragraph.TextAlignment,
                    FontStyle = paragraph.FontStyle,
                    FontWeight = paragraph.FontWeight,

                };
                document.Elements.Add(xamlSection);
            }
            else
            {
                // Starting from the section's current size carries the running maximum across
                // calls: after a first paragraph with maximum 20 and a second with 16, the section
                // stays at 20.
                maxFontSize = xamlSection.FontSize;
            }
            double maxFontSizeInRow = 0;
            XamlElement xamlPara = new XamlElement
            {
                Name = "Paragraph",
                Background = paragraph.Background,
                FontFamily = paragraph.FontFamily,
                Foreground = paragraph.Foreground,
                FontSize = paragraph.FontSize,
                TextAlignment = paragraph.TextAlignment,
                FontStyle = paragraph.FontStyle,
                FontWeight = paragraph.FontWeight,
            };
            xamlSection.Childs.Add(xamlPara);
            foreach (Inline inline in paragraph.Inlines)
            {
                if (inline is Run run)
                {
                    if (run.FontSize > maxFontSize)
                    {
                        maxFontSize = run.FontSize;
                    }
                    if (run.FontSize > maxFontSizeInRow)
                    {
                        maxFontSizeInRow = run.FontSize;
                    }
                    string text = run.Text;
                    for (int i = 0; i < text.Length; i++)
                    {
                        char c = text[i];
                        XamlElement xamlRun = new XamlElement
                        {
                            Name = "Run",
                            Background = run.Background,
                            FontFamily = run.FontFamily,
                            Foreground = run.Foreground,
                            FontSize = run.FontSize,
                            FontStyle = run.FontStyle,
                            FontWeight = run.FontWeight,
                            Text = Convert.ToString(c)
                        };
                        xamlPara.Childs.Add(xamlRun);
                    }
                }
            }
            if (xamlPara.Childs.Count == 0)
            {
                XamlElement xamlRun = new XamlElement
                {
                    Name = "Run",
                    Background = paragraph.Background,
                    FontFamily = paragraph.FontFamily,
                    Foreground = paragraph.Foreground,
                    FontSize = paragraph.FontSize,
                    FontStyle = paragraph.FontStyle,
                    FontWeight = paragraph.FontWeight,
                    Text = " "
                };
                xamlPara.Childs.Add(xamlRun);
            }
            xamlPara.FontSize = maxFontSizeInRow;
            xamlSection.FontSize = maxFontSize;
            return xamlSection;
        }

        /// <summary>
        /// 流文档生成泛化的Xaml文档
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static XamlDocument FlowDocumentToXamlDocument(FlowDocument doc)
        {
            XamlDocument result = new XamlDocument();
            // When the top level holds any Section, only the first one is converted and top-level
            // paragraphs are ignored. Otherwise every top-level paragraph goes into one shared
            // section.
            if(doc.Blocks.Any(t=> t is Section))
            {
                FillSectionXaml(result, doc.Blocks.FirstOrDefault(t => t is Section) as Section);
            }
            else
            {
                XamlElement xamlSection = null;
                foreach (Block block in doc.Blocks)
                {
                    Paragraph paragraph = block as Paragraph;
                    if (paragraph != null)
                    {
                        xamlSection = FillParagraphXaml(result, paragraph, xamlSection);
                    }
                }
            }
            // Padding runs last, so both branches, including an empty document, end with at least
            // one section, paragraph and run.
            FillDefaultXamlDocument(result);
            return result;
        }

        /// <summary>
        /// 填充默认的文本
        /// </summary>
        /// <param name="doc"></param>
        private static void FillDefaultXamlDocument(XamlDocument doc)
        {
            XamlElement xamlSection = null;
            // An empty tree gets a section with fixed defaults: transparent background, Arial,
            // white text, size 64, left aligned.
            if (doc.Elements.Count == 0)
            {
                xamlSection = new XamlElement
                {
                    Name = "Section",
                    XmlSpace = "preserve",
                    Background = System.Windows.Media.Brushes.Transparent,
                    FontFamily = new System.Windows.Media.FontFamily("Arial"),
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 64,
                    TextAlignment = TextAlignment.Left,
                    FontStyle = FontStyles.Normal,
                    FontWeight = FontWeights.Normal
                };
                doc.Elements.Add(xamlSection);
            }
            // Only the first section and its first paragraph are checked; later sections and
            // paragraphs are never padded.
            xamlSection = doc.Elements[0];
            XamlElement xamlPara = null;
            if (xamlSection.Childs.Count == 0)
            {
                xamlPara = new XamlElement
                {
                    Name = "Paragraph",
                    Background = System.Windows.Media.Brushes.Transparent,
                    FontFamily = new System.Windows.Media.FontFamily("Arial"),
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 64,
                    TextAlignment = TextAlignment.Left,
                    FontStyle = FontStyles.Normal,
                    FontWeight = FontWeights.Normal
                };
                xamlSection.Childs.Add(xamlPara);
            }
            xamlPara = xamlSection.Childs[0];
            XamlElement xamlRun = null;
            if (xamlPara.Childs.Count == 0)
            {
                // The default run has empty text, so the XAML output has no content for it; in
                // sticker HTML, a row whose only run is empty gets a space instead.
                xamlRun = new XamlElement
                {
                    Name = "Run",
                    Background = System.Windows.Media.Brushes.Transparent,
                    FontFamily = new System.Windows.Media.FontFamily("Arial"),
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 64,
                    FontStyle = FontStyles.Normal,
                    FontWeight = FontWeights.Normal,
                    Text = ""
                };
                xamlPara.Childs.Add(xamlRun);
            }
        }

        /// <summary>
        /// 流文档转换成Xaml格式的字符串
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string FlowDocumentToString(FlowDocument doc)
        {
            // The result is the concatenated markup of the top-level elements, with no enclosing
            // root element.
            XamlDocument xamlDoc = FlowDocumentToXamlDocument(doc);
            string result = xamlDoc.ToString();
            return result;
        }
    }
}
