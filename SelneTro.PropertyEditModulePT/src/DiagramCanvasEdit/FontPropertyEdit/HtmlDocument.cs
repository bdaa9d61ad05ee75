/*
 * Builds an HTML tree from a XamlDocument when constructed. Each top-level element becomes an
 * outer div, each of its children becomes an inner div that carries the line height, and each
 * grandchild becomes a span; deeper levels are not walked. The sticker flag is passed to every div
 * and decides wrapping when the divs are written out. ToString concatenates the outer divs'
 * markup.
 */
using System.Collections.Generic;
using System.Text;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    /// <summary>
    /// Html文档
    /// </summary>
    internal class HtmlDocument
    {
        /// <summary>
        /// Built once in the constructor, so later edits to the XAML document do not show up here.
        /// </summary>
        public List<HtmlElement> Elements { get; set; } = new List<HtmlElement>();

        private XamlDocument _xamlDocument;
        private double _lineHeight;
        private bool _isStickerHtm;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="xamlDocument"></param>
        /// <param name="lineHeight"></param>
        public HtmlDocument(XamlDocument xamlDocument,double lineHeight, bool isStickerHtm = true)
        {
            _isStickerHtm = isStickerHtm;
            _xamlDocument = xamlDocument;
            _lineHeight = lineHeight;
            // Init reads these fields, so they must be assigned before it runs.
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            foreach (XamlElement xamlElement in _xamlDocument.Elements)
            {
                // Reading FontName and the HTML colour properties here runs XamlElement's font
                // lookup and colour conversion, so a background or foreground brush that is not a
                // SolidColorBrush throws out of this constructor.
                HtmlDivElement htmlDiv = new HtmlDivElement
                {
                    Name = xamlElement.Name,
                    Background = xamlElement.HtmlBackground,
                    FontFamily = xamlElement.FontName,
                    Foreground = xamlElement.HtmlForeground,
                    FontSize = xamlElement.FontSize,
                    TextAlignment = xamlElement.TextAlignment.ToString(),
                    FontStyle = xamlElement.FontStyle.ToString(),
                    FontWeight = xamlElement.FontWeight.ToString(),
                    IsStickerHtm = _isStickerHtm
                };
                Elements.Add(htmlDiv);
                foreach (XamlElement xamlRow in xamlElement.Childs)
                {
                    // Only the paragraph-level divs receive the line height; the section div keeps
                    // 0, so it writes only the default line-height.
                    HtmlDivElement htmlRow = new HtmlDivElement
                    {
                        Name = xamlRow.Name,
                        Background = xamlRow.HtmlBackground,
                        FontFamily = xamlRow.FontName,
                        Foreground = xamlRow.HtmlForeground,
                        FontSize = xamlRow.FontSize,
                        TextAlignment = xamlRow.TextAlignment.ToString(),
                        FontStyle = xamlRow.FontStyle.ToString(),
                        FontWeight = xamlRow.FontWeight.ToString(),
                        LineHeight = _lineHeight,
                        IsStickerHtm = _isStickerHtm
                    };
                    htmlDiv.Childs.Add(htmlRow);
                    foreach (XamlElement xamlRun in xamlRow.Childs)
                    {
                        HtmlSpanElement htmlSpan = new HtmlSpanElement
                        {
                            Name = xamlRun.Name,
                            Background = xamlRun.HtmlBackground,
                            FontFamily = xamlRun.FontName,
                            Foreground = xamlRun.HtmlForeground,
                            FontSize = xamlRun.FontSize,
                            FontStyle = xamlRun.FontStyle.ToString(),
                            FontWeight = xamlRun.FontWeight.ToString(),
                            Text = xamlRun.Text
                        };
                        // In sticker mode, a row whose only span has no text gets a space so the
                        // row still holds a line; the empty default run added by
                        // FlowDocumentConvert is this case.
                        if(_isStickerHtm && xamlRow.Childs.Count==1 && string.IsNullOrEmpty(htmlSpan.Text))
                        {
                            htmlSpan.Text =" ";
                        }
                        htmlRow.Childs.Add(htmlSpan);
                    }
                }
            }
        }

        /// <summary>
        /// 转换成HTML字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The output is the outer divs one after another, with no html or body wrapper.
            StringBuilder builder = new StringBuilder();
            foreach (var element in Elements)
            {
                builder.Append(element.ToString());
            }
            return builder.ToString();
        }
    }
}
