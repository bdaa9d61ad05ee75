/*
 * Reads and rewrites the HTML of text stickers with HtmlAgilityPack. ParseHtml finds the first div
 * whose class is exactly textBox and fills a StickerObjectDataModel from its inline styles and
 * custom attributes, then from its text div, paragraph divs and spans, with later sources
 * overriding earlier ones. ConvertToStickerHtml and UpdateHtmlContent go the other way. They pick
 * one textBox by SegmentIndex, write the model's position, rotation, scale, bubble geometry, fonts
 * and colors back into style strings and attributes, rebuild one paragraph div per text line, and
 * patch the page's head and scripts. Every style attribute they read or rewrite passes through
 * ParseStyle and BuildStyleString, so each rewrite is a dictionary round trip of the declarations
 * already present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using SelneTro.PropertyEditModulePT.Models;
using HtmlAgilityPack;

namespace SelneTro.PropertyEditModulePT.Service
{
    /// <summary>
    /// Holds no fields; each method works only on the document, nodes and model passed to it.
    /// </summary>
    internal class StickerHtmlService
    {
        /// <summary>
        /// Returns null for blank input or when no div has a class attribute exactly equal to
        /// textBox, so an element with a class list such as "textBox selected" does not match. Only
        /// the first match is read. SegmentIndex is fixed to 0, and Id and MainId both take the
        /// given id.
        /// </summary>
        public StickerObjectDataModel ParseHtml(string htmlContent, string id)
        {
            if (string.IsNullOrWhiteSpace(htmlContent))
            {
                return null ;
            }

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(htmlContent);

            HtmlNode textBoxNode = doc.DocumentNode.SelectSingleNode("//div[@class='textBox']");
            if (textBoxNode == null)
            {
                return null ;
            }

            StickerObjectDataModel model = new StickerObjectDataModel
            {
                Id = id,
                MainId = id,
                SegmentIndex = 0
            };

            ParsePositionAndSize(textBoxNode, model);

            ParseBubbleProperties(textBoxNode, model);

            ParseStyleProperties(textBoxNode, model);

            // The order of these calls matters. ParseBubbleProperties sets TextAlign from the
            // alignment attribute, and ParseTextProperties replaces it whenever a text div exists,
            // so the attribute value survives unchanged only when there is no text div.
            ParseTextProperties(textBoxNode, model);

            return model;
        }

        /// <summary>
        /// Width and height go through ParseDimension, which strips only px, so a value such as 50%
        /// yields 0. Left and top go through ParsePercent, so left: 12.5% becomes 12.5.
        /// </summary>
        private void ParsePositionAndSize(HtmlNode textBox, StickerObjectDataModel model)
        {
            string style = textBox.GetAttributeValue("style", "");
            Dictionary<string, string> styles = ParseStyle(style);

            string width = styles.GetValueOrDefault("width", "0px");
            string height = styles.GetValueOrDefault("height", "0px");
            model.BaseWidth = ParseDimension(width);
            model.BaseHeight = ParseDimension(height);

            string left = styles.GetValueOrDefault("left", "0%");
            string top = styles.GetValueOrDefault("top", "0%");
            model.LeftPercent = ParsePercent(left);
            model.TopPercent = ParsePercent(top);

            // -webkit-transform wins when both are present and transform is only its fallback;
            // with neither, the empty string gives rotation 0.
            string transform = styles.GetValueOrDefault("-webkit-transform",
                                styles.GetValueOrDefault("transform", ""));
            model.Rotation = ParseRotation(transform);
        }

        /// <summary>
        /// Reads the custom attributes the bubble layout keeps on the textBox. A size needs exactly
        /// two comma-separated parts and a content rectangle exactly four. Any other count leaves
        /// the model's property untouched, e.g. bubble_content_rec="10, 20, 300" sets nothing.
        /// </summary>
        private void ParseBubbleProperties(HtmlNode textBox, StickerObjectDataModel model)
        {
            string bubbleOriginalSize = textBox.GetAttributeValue("bubble_original_size", "");
            if (!string.IsNullOrEmpty(bubbleOriginalSize))
            {
                string[] parts = bubbleOriginalSize.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    model.BubbleOriginalSize = new BubbleSizeModel
                    {
                        Width = ParseDimension(parts[0]),
                        Height = ParseDimension(parts[1])
                    };
                }
            }

            string bubbleContentRec = textBox.GetAttributeValue("bubble_content_rec", "");
            if (!string.IsNullOrEmpty(bubbleContentRec))
            {
                string[] parts = bubbleContentRec.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 4)
                {
                    model.BubbleContentRec = new BubbleContentRecModel
                    {
                        Left = ParseDimension(parts[0]),
                        Top = ParseDimension(parts[1]),
                        Width = ParseDimension(parts[2]),
                        Height = ParseDimension(parts[3])
                    };
                }
            }

            // Missing scale attributes default to 1 and missing offsets to 0, but a present value
            // that does not parse, such as an empty scale_x, becomes 0 through ParseDouble.
            string scaleX = textBox.GetAttributeValue("scale_x", "1");
            string scaleY = textBox.GetAttributeValue("scale_y", "1");
            model.ScaleX = ParseDouble(scaleX);
            model.ScaleY = ParseDouble(scaleY);

            string transformX = textBox.GetAttributeValue("transform_x", "0");
            string transformY = textBox.GetAttributeValue("transform_y", "0");
            model.TransformX = ParseDouble(transformX);
            model.TransformY = ParseDouble(transformY);

            string alignment = textBox.GetAttributeValue("alignment", "");
            if (!string.IsNullOrEmpty(alignment))
            {
                model.TextAlign = alignment;
            }
        }

        /// <summary>
        /// Opacity stays the raw CSS string, defaulting to 1, and UpdateTextBoxStyle writes it back
        /// unchanged.
        /// </summary>
        private void ParseStyleProperties(HtmlNode textBox, StickerObjectDataModel model)
        {
            string textBoxStyle = textBox.GetAttributeValue("style", "");
            Dictionary<string, string> styles = ParseStyle(textBoxStyle);

            model.Opacity = styles.GetValueOrDefault("opacity", "1");
        }

        /// <summary>
        /// Fills fonts, colors, alignment, text, per-character styles, text scale and margins from
        /// the first descendant div whose class is exactly text. Values are taken in rising
        /// priority: the text div's own style, then its first descendant div, then the values
        /// gathered from the spans. When the text div is missing, the method returns early and
        /// leaves all of these properties as the model had them.
        /// </summary>
        private void ParseTextProperties(HtmlNode textBox, StickerObjectDataModel model)
        {
            HtmlNode textNode = textBox.SelectSingleNode(".//div[@class='text']");
            if (textNode == null)
            {
                return;
            }

            // 1. Parse text-level styles (font family, size, weight, line height)
            string textNodeStyle = textNode.GetAttributeValue("style", "");
            Dictionary<string, string> textStyles = ParseStyle(textNodeStyle);

            model.BackgroundColor = textStyles.GetValueOrDefault("background-color", "transparent");
            // font-family defaults to Arial when absent, and the value passes through
            // CollectionExtensions.EncodeFontFamily before it is stored.
            model.FontFamily = CollectionExtensions.EncodeFontFamily(textStyles.GetValueOrDefault("font-family", "Arial"));
            model.FontSize = textStyles.GetValueOrDefault("font-size", "130px");
            model.FontWeight = textStyles.GetValueOrDefault("font-weight", "normal");
            model.LineHeight = CollectionExtensions.LineHeightNormalTo12(textStyles.GetValueOrDefault("line-height", null));
            model.FontStyle = textStyles.GetValueOrDefault("font-style", "normal");

            // Only the first descendant span decides the color here. With no span at all, the text
            // div's own color is used, and both paths fall back to opaque white.
            HtmlNode spanNode = textNode.SelectSingleNode(".//span");
            if (spanNode != null)
            {
                string spanStyle = spanNode.GetAttributeValue("style", "");
                Dictionary<string, string> spanStyles = ParseStyle(spanStyle);
                model.Color = spanStyles.GetValueOrDefault("color", "rgba(255, 255, 255, 1)");

            }
            else
            {
                model.Color = textStyles.GetValueOrDefault("color", "rgba(255, 255, 255, 1)");
            }

            // 3. Parse text-level style attributes
            model.TextAlign = textStyles.GetValueOrDefault("text-align", "center");
            // TextAlign has just replaced any value taken from the alignment attribute in
            // ParseBubbleProperties, and step 8 below may replace it again.
            model.TextShadow = textStyles.GetValueOrDefault("text-shadow", "none");

            // 4. Parse text content (preserving line breaks)
            model.TextContent = ParseTextContent(textNode);

            // 5. Parse per-character styles into CharacterStyleModel list
            StickerObjectDataModel stickerObjectDataModel = new StickerObjectDataModel();
            // The scratch model collects the values read from the spans so they can be applied
            // last, in step 9, without being overwritten by steps 6 to 8.
            model.CharStyles = ParseCharStyles(textNode, stickerObjectDataModel);

            // 6. Parse text scale from -webkit-transform on .text div
            string textTransform = textStyles.GetValueOrDefault("-webkit-transform",
                                        textStyles.GetValueOrDefault("transform", ""));
            // For example, -webkit-transform: scale(1.5) gives 1.5 on both axes, and no transform
            // gives 1 and 1.
            ParseScale(textTransform, out double scaleX, out double scaleY);
            model.TextScaleX = scaleX;
            model.TextScaleY = scaleY;

            // 7. Parse margins (MarginLeft / MarginTop)
            string marginLeft = textStyles.GetValueOrDefault("margin-left", "0px");
            string marginTop = textStyles.GetValueOrDefault("margin-top", "0px");
            model.MarginLeft = ParseDimension(marginLeft);
            model.MarginTop = ParseDimension(marginTop);

            // 8. Apply the alignment attribute of the textBox and the inner div style overrides
            string textBoxAlign = textBox.GetAttributeValue("alignment", "");
            // With an alignment attribute, its lowercased value is the start. The first descendant
            // div of the text div may then override alignment, font family, font style and both
            // colors, but a transparent inner color never replaces the current one. Without the
            // attribute, only text-align is taken from that div.
            if (!string.IsNullOrEmpty(textBoxAlign))
            {
                model.TextAlign = textBoxAlign.ToLowerInvariant();
                // Also check inner .text div for text-align style as a secondary source
                HtmlNode innerDiv = textNode.SelectSingleNode(".//div");
                if (innerDiv != null)
                {
                    string innerDivStyle = innerDiv.GetAttributeValue("style", "");
                    Dictionary<string, string> innerStyles = ParseStyle(innerDivStyle);
                    string innerTextAlign = innerStyles.GetValueOrDefault("text-align", model.TextAlign);
                    model.TextAlign = innerTextAlign.ToLowerInvariant();
                    string innerFont = CollectionExtensions.EncodeFontFamily(innerStyles.GetValueOrDefault("font-family", model.FontFamily));
                    model.FontFamily = innerFont;
                    string innerBg = innerStyles.GetValueOrDefault("background-color", model.BackgroundColor);
                    if (!IsTransparentColor(innerBg)) model.BackgroundColor = innerBg;
                    string innerColor = innerStyles.GetValueOrDefault("color", model.Color);
                    if (!IsTransparentColor(innerColor)) model.Color = innerColor;
                    if (innerStyles.TryGetValue("font-style", out string innerStyle))
                    {
                        model.FontStyle = innerStyle;
                    }
                }
            }
            else
            {
                HtmlNode innerDiv = textNode.SelectSingleNode(".//div");
                if (innerDiv != null)
                {
                    string innerDivStyle = innerDiv.GetAttributeValue("style", "");
                    Dictionary<string, string> innerStyles = ParseStyle(innerDivStyle);
                    string innerTextAlign = innerStyles.GetValueOrDefault("text-align", model.TextAlign);
                    model.TextAlign = innerTextAlign.ToLowerInvariant();
                }
            }

            // 9. If per-character CharStyle is present, treat it as highest priority
            if (!IsTransparentColor(stickerObjectDataModel.Color))
                model.Color = stickerObjectDataModel.Color;
            // IsTransparentColor treats null and empty as transparent, so when no styled span set
            // a color or background, the earlier value stays. Font size, family and style override
            // only when non-empty.
            if (!IsTransparentColor(stickerObjectDataModel.BackgroundColor))
                model.BackgroundColor = stickerObjectDataModel.BackgroundColor;
            if (!string.IsNullOrEmpty(stickerObjectDataModel.FontSize))
                model.FontSize = stickerObjectDataModel.FontSize;
            if (!string.IsNullOrEmpty(stickerObjectDataModel.FontFamily))
                model.FontFamily = stickerObjectDataModel.FontFamily;
            if (!string.IsNullOrEmpty(stickerObjectDataModel.FontStyle))
                model.FontStyle = stickerObjectDataModel.FontStyle;


        }

        /// <summary>
        /// Builds plain text with one line per direct div child of the text div. For example,
        /// &lt;div&gt;&lt;span&gt;A&lt;/span&gt;&lt;span&gt;&amp;nbsp;&lt;/span&gt;&lt;span&gt;B&lt;/span&gt;&lt;/div&gt;&lt;div&gt;&lt;br&gt;&lt;/div&gt;
        /// yields "A B\n". The entity decodes to U+00A0, which is turned into an ordinary space,
        /// and the second div has no span and empty InnerText.
        /// </summary>
        private string ParseTextContent(HtmlNode textElement)
        {
            // 优先按段落收集：每个 .text > div 视为一段，段内所有 span 文本合并；段落间以换行拼接
            HtmlNodeCollection paragraphDivs = textElement.SelectNodes("./div");
            if (paragraphDivs != null && paragraphDivs.Count > 0)
            {
                List<string> lines = new List<string>();
                foreach (HtmlNode paraDiv in paragraphDivs)
                {
                    HtmlNodeCollection spans = paraDiv.SelectNodes(".//span");
                    if (spans != null)
                    {
                        string lineText = "";
                        foreach (HtmlNode span in spans)
                        {
                            // 直接累加原始 span 文本，不应用样式处理
                            lineText += span.InnerText;
                        }
                        lines.Add(HttpUtility.HtmlDecode(lineText).Replace('\u00A0', ' '));
                    }
                    else
                    {
                        lines.Add(HttpUtility.HtmlDecode(paraDiv.InnerText ?? "").Replace('\u00A0', ' '));
                    }
                }
                return string.Join("\n", lines);
            }

            // 如果没有明确的段落结构，则将所有 span 文本直接拼接
            HtmlNodeCollection spanNodes = textElement.SelectNodes(".//span");
            if (spanNodes != null)
            {
                string text = "";
                foreach (HtmlNode spanNode in spanNodes)
                {
                    // 直接累加原始 span 文本，不应用样式处理
                    text += spanNode.InnerText;
                }
                text = HttpUtility.HtmlDecode(text).Replace('\u00A0', ' ');
                return text;
            }

            // 回退到 textElement 自身包含的文本（可能不含段落结构）
            return textElement.InnerText??string.Empty;
        }

        /// <summary>
        /// Returns one list per direct div child of the text div and one CharacterStyleModel per
        /// span in it, in document order. With no such divs the result is empty, and a div without
        /// spans adds an empty list. Only FontStyle and Display are stored per span; the other
        /// values go into the passed model. Each styled span overwrites them, with null for
        /// properties it lacks, so the model ends with the values of the last span whose style
        /// attribute is not blank.
        /// </summary>
        private List<List<CharacterStyleModel>> ParseCharStyles(HtmlNode textElement, StickerObjectDataModel model)
        {
            List<List<CharacterStyleModel>> charStyles = new List<List<CharacterStyleModel>>();
            HtmlNodeCollection paragraphDivs = textElement.SelectNodes("./div");
            if (paragraphDivs != null && paragraphDivs.Count > 0)
            {
                foreach (HtmlNode paraDiv in paragraphDivs)
                {
                    List<CharacterStyleModel> paragraphStyles = new List<CharacterStyleModel>();
                    HtmlNodeCollection spans = paraDiv.SelectNodes(".//span");
                    if (spans != null)
                    {
                        foreach (HtmlNode span in spans)
                        {
                            CharacterStyleModel charStyle = new CharacterStyleModel();
                            string spanStyle = span.GetAttributeValue("style", "");
                            // A span with a blank style keeps an empty model with Display null;
                            // only styled spans get the inline-block default.
                            if (!string.IsNullOrWhiteSpace(spanStyle))
                            {
                                Dictionary<string, string> spanStyles = ParseStyle(spanStyle);
                                model.Color = spanStyles.GetValueOrDefault("color", null);
                                model.BackgroundColor = spanStyles.GetValueOrDefault("background-color", null);
                                model.FontFamily = CollectionExtensions.EncodeFontFamily(spanStyles.GetValueOrDefault("font-family", null));
                                model.FontSize = spanStyles.GetValueOrDefault("font-size", null);
                                charStyle.FontStyle = spanStyles.GetValueOrDefault("font-style", null);
                                model.FontWeight = spanStyles.GetValueOrDefault("font-weight", null);
                                charStyle.Display = spanStyles.GetValueOrDefault("display", null);
                                model.FontStyle = charStyle.FontStyle;
                                if (string.IsNullOrEmpty(charStyle.Display)) charStyle.Display = "inline-block";
                            }
                            paragraphStyles.Add(charStyle);
                        }
                    }
                    charStyles.Add(paragraphStyles);
                }
            }
            return charStyles;
        }

        /// <summary>
        /// Returns the original string unchanged when no exact textBox div exists. Otherwise it
        /// writes the model into one textBox, then patches the whole document: the init script, the
        /// fonts stylesheet link and the load listener. AddBubbleAttributes and UpdateTextBoxStyle
        /// both write the bubble, alignment and data-center attributes from the same model, so the
        /// second write gives the same values.
        /// </summary>
        public string ConvertToStickerHtml(string originalHtml, StickerObjectDataModel stickerData)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(originalHtml);

            HtmlNodeCollection textBoxes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            if (textBoxes == null || textBoxes.Count == 0)
            {
                return originalHtml;
            }

            // Determine target textBox by SegmentIndex, fallback to first if not provided
            HtmlNode targetTextBox = DetermineTargetTextBox(textBoxes, stickerData);
            if (targetTextBox == null)
            {
                return originalHtml;
            }

            AddBubbleAttributes(targetTextBox, stickerData);
            UpdateTextBoxStyle(targetTextBox, stickerData);
            UpdateTextContentAndStyle(targetTextBox, stickerData);
            // This must run after UpdateTextContentAndStyle. It overrides the first paragraph
            // div's style afterwards, with the model's font style (normal when unset) and a fixed
            // transparent background.
            ApplyStickerTextStyle(targetTextBox, stickerData);
            AddBubbleInitScript(doc);
            EnsureFontsCssLink(doc);
            ReplaceLoadEventListener(doc);
            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Bubble attributes are written only when the model has them, so missing ones keep
        /// whatever the HTML had. The rectangle is joined with comma and space, e.g. 10, 20, 300.5,
        /// 80, which ParseBubbleProperties reads back because ParseDimension trims each part.
        /// data-center-x is 0.5 plus TransformX, e.g. TransformX 0.25 gives 0.75.
        /// </summary>
        private void AddBubbleAttributes(HtmlNode textBox, StickerObjectDataModel data)
        {
            if (data.BubbleOriginalSize != null)
            {
                textBox.SetAttributeValue("bubble_original_size",
                    $"{FormatDimension(data.BubbleOriginalSize.Width)},{FormatDimension(data.BubbleOriginalSize.Height)}");
            }

            if (data.BubbleContentRec != null)
            {
                textBox.SetAttributeValue("bubble_content_rec",
                    $"{FormatDimension(data.BubbleContentRec.Left)}, {FormatDimension(data.BubbleContentRec.Top)}, {FormatDimension(data.BubbleContentRec.Width)}, {FormatDimension(data.BubbleContentRec.Height)}");
            }

            if (!string.IsNullOrEmpty(data.TextAlign))
            {
                textBox.SetAttributeValue("alignment", data.TextAlign);
            }

            double dataCenterX = 0.5 + data.TransformX;
            double dataCenterY = 0.5 + data.TransformY;
            textBox.SetAttributeValue("data-center-x", dataCenterX.ToString(CultureInfo.InvariantCulture));
            textBox.SetAttributeValue("data-center-y", dataCenterY.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The text node is the first descendant div whose class contains text. It gains
        /// word-break, top 50% and left 50% on top of its existing declarations. On its first
        /// descendant div, the background becomes fully transparent, and color, size and weight are
        /// copied only when set. text-align is matched case-insensitively, so RIGHT becomes Right
        /// and any unknown value becomes Center.
        /// </summary>
        private void ApplyStickerTextStyle(HtmlNode textBox, StickerObjectDataModel data)
        {
            HtmlNode textNode = textBox.SelectSingleNode(".//div[contains(@class, 'text')]");
            if (textNode == null) return;

            string nodeStyle = textNode.GetAttributeValue("style", "");
            Dictionary<string, string> nodeStyles = ParseStyle(nodeStyle);
            nodeStyles["word-break"] = "break-word";
            nodeStyles["top"] = "50%";
            nodeStyles["left"] = "50%";
            textNode.SetAttributeValue("style", BuildStyleString(nodeStyles));

            HtmlNode innerDiv = textNode.SelectSingleNode(".//div");
            if (innerDiv != null)
            {
                string innerStyle = innerDiv.GetAttributeValue("style", "");
                Dictionary<string, string> innerStyles = ParseStyle(innerStyle);
                innerStyles["background-color"] = "rgba(255,255,255,0)";
                if (!string.IsNullOrEmpty(data.Color)) innerStyles["color"] = data.Color;
                if (!string.IsNullOrEmpty(data.FontSize)) innerStyles["font-size"] = data.FontSize;
                if (!string.IsNullOrEmpty(data.FontWeight)) innerStyles["font-weight"] = data.FontWeight;
                innerStyles["font-style"] = string.IsNullOrEmpty(data.FontStyle) ? "normal" : data.FontStyle;

                string textAlign = "Center";
                if (!string.IsNullOrEmpty(data.TextAlign))
                {
                    switch (data.TextAlign.ToLower())
                    {
                        case "left": textAlign = "Left"; break;
                        case "right": textAlign = "Right"; break;
                        case "center": textAlign = "Center"; break;
                        default: textAlign = "Center"; break;
                    }
                }
                innerStyles["text-align"] = textAlign;
                innerDiv.SetAttributeValue("style", BuildStyleString(innerStyles));
            }
        }

        /// <summary>
        /// Edits only scripts whose text contains function init(). Both existing margin calls are
        /// removed before one InitTextBubbleMargin call is inserted at the start of init, so
        /// converting the same HTML again still leaves a single call. The insert matches only the
        /// exact text function init() { with one space before the brace.
        /// </summary>
        private void AddBubbleInitScript(HtmlDocument doc)
        {
            HtmlNodeCollection scriptNodes = doc.DocumentNode.SelectNodes("//script");
            if (scriptNodes == null) return;

            foreach (HtmlNode script in scriptNodes)
            {
                string content = script.InnerHtml;
                if (content.Contains("function init()"))
                {
                    content = content.Replace("InitTextBubbleMargin();", "");
                    content = content.Replace("Inittextmargin();", "");
                    content = content.Replace("function init() {", "function init() { InitTextBubbleMargin(); ");
                    script.InnerHtml = content;
                }
            }
        }

        /// <summary>
        /// Rewrites the chosen textBox's style, attributes and text, and still adds the fonts link
        /// and changes the load listener. It does not run AddBubbleAttributes,
        /// ApplyStickerTextStyle or AddBubbleInitScript. The input is returned unchanged when no
        /// exact textBox div exists.
        /// </summary>
        public string UpdateHtmlContent(string originalHtml, StickerObjectDataModel updateData)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(originalHtml);

            HtmlNodeCollection textBoxes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            if (textBoxes == null || textBoxes.Count == 0)
            {
                return originalHtml;
            }

            // Determine target textBox using SegmentIndex when available
            HtmlNode targetTextBox = DetermineTargetTextBox(textBoxes, updateData);
            if (targetTextBox != null)
            {
                UpdateTextBoxStyle(targetTextBox, updateData);
                UpdateTextContentAndStyle(targetTextBox, updateData);
            }

            EnsureFontsCssLink(doc);
            ReplaceLoadEventListener(doc);
            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// SegmentIndex is a zero-based position in document order, so 2 picks the third textBox. A
        /// null index, or one at or beyond the count, falls back to the first, which needs the
        /// collection to be non-empty as both callers check.
        /// </summary>
        private HtmlNode DetermineTargetTextBox(HtmlNodeCollection textBoxes, StickerObjectDataModel updateData)
        {
            if (updateData.SegmentIndex.HasValue)
            {
                int idx = updateData.SegmentIndex.Value;
                if (idx < textBoxes.Count)
                {
                    return textBoxes[idx];
                }
            }

            return textBoxes[0];
        }

        /// <summary>
        /// Rewrites the textBox's inline style from the model. Width, height and background-color
        /// are dropped and position is forced to absolute. Left and top become percentages through
        /// FormatPercent, so 33.333333 gives 33.3333%. Rotation goes only into -webkit-transform,
        /// e.g. rotate(-15deg), after the plain transform is removed.
        /// </summary>
        private void UpdateTextBoxStyle(HtmlNode textBox, StickerObjectDataModel updateData)
        {
            string existingStyle = textBox.GetAttributeValue("style", "");
            Dictionary<string, string> styles = ParseStyle(existingStyle);

            styles["position"] = "absolute";
            if (styles.ContainsKey("width")) styles.Remove("width");
            if (styles.ContainsKey("height")) styles.Remove("height");
            if (styles.ContainsKey("background-color")) styles.Remove("background-color");

            styles["left"] = FormatPercent(updateData.LeftPercent) + "%";
            styles["top"] = FormatPercent(updateData.TopPercent) + "%";
            styles["-webkit-transform"] = $"rotate({updateData.Rotation.ToString(CultureInfo.InvariantCulture)}deg)";
            styles.Remove("transform");
            styles["opacity"] = updateData.Opacity;

            textBox.SetAttributeValue("style", BuildStyleString(styles));
            // F4 is written in the invariant culture here, while transform_x and transform_y below
            // are written with F17 to keep full precision.
            textBox.SetAttributeValue("scale_x", updateData.ScaleX.ToString("F4", CultureInfo.InvariantCulture));
            textBox.SetAttributeValue("scale_y", updateData.ScaleY.ToString("F4", CultureInfo.InvariantCulture));
            // When the model has no TextAlign, the existing alignment attribute is left as it was.
            if (!string.IsNullOrEmpty(updateData.TextAlign))
            {
                textBox.SetAttributeValue("alignment", updateData.TextAlign);
            }

            textBox.SetAttributeValue("transform_x", updateData.TransformX.ToString("F17", System.Globalization.CultureInfo.InvariantCulture));
            textBox.SetAttributeValue("transform_y", updateData.TransformY.ToString("F17", System.Globalization.CultureInfo.InvariantCulture));
            
            if (updateData.BubbleOriginalSize != null)
            {
                textBox.SetAttributeValue("bubble_original_size",
                    $"{FormatDimension(updateData.BubbleOriginalSize.Width)},{FormatDimension(updateData.BubbleOriginalSize.Height)}");
            }

            if (updateData.BubbleContentRec != null)
            {
                textBox.SetAttributeValue("bubble_content_rec",
                    $"{FormatDimension(updateData.BubbleContentRec.Left)}, {FormatDimension(updateData.BubbleContentRec.Top)}, {FormatDimension(updateData.BubbleContentRec.Width)}, {FormatDimension(updateData.BubbleContentRec.Height)}");
            }

            double dataCenterX = 0.5 + updateData.TransformX;
            double dataCenterY = 0.5 + updateData.TransformY;
            textBox.SetAttributeValue("data-center-x", dataCenterX.ToString(CultureInfo.InvariantCulture));
            textBox.SetAttributeValue("data-center-y", dataCenterY.ToString(CultureInfo.InvariantCulture));
        }

        private void UpdateTextContentAndStyle(HtmlNode textBox, StickerObjectDataModel updateData)
        {
            HtmlNode textElement = textBox.SelectSingleNode(".//div[contains(@class, 'text')]");
            if (textElement == null) return;

            string textStyle = textElement.GetAttributeValue("style", "");
            Dictionary<string, string> styles = ParseStyle(textStyle);

            // These declarations replace any earlier values of the same names, while declarations
            // the model does not cover, such as left or top, are kept. pre-wrap makes the browser
            // keep spaces and line breaks as typed.
            styles["position"] = "absolute";
            styles["resize"] = "none";
            styles["white-space"] = "pre-wrap";
            styles["background-color"] = updateData.BackgroundColor;
            styles["font-family"] = CollectionExtensions.EncodeFontFamily(updateData.FontFamily);
            styles["font-size"] = updateData.FontSize;
            styles["font-weight"] = updateData.FontWeight;
            styles["font-style"] = updateData.FontStyle;
            styles["line-height"] = "1.2";
            styles["color"] = updateData.Color;
            styles["min-width"] = "1px";
            styles["min-height"] = "1px";

            if (styles.ContainsKey("width")) styles.Remove("width");
            if (styles.ContainsKey("height")) styles.Remove("height");

            string scaleX = updateData.TextScaleX.ToString("F4", CultureInfo.InvariantCulture);
            string scaleY = updateData.TextScaleY.ToString("F4", CultureInfo.InvariantCulture);
            // Scales closer than 0.0001 are written as a uniform pair, so 1.25 and 1.25004 both
            // give scale(1.2500, 1.2500); otherwise both F4 values are written.
            if (Math.Abs(updateData.TextScaleX - updateData.TextScaleY) < 0.0001)
            {
                styles["-webkit-transform"] = "scale(" + scaleX + ", " + scaleX + ")";
            }
            else
            {
                styles["-webkit-transform"] = "scale(" + scaleX + ", " + scaleY + ")";
            }
            styles.Remove("transform");

            // Add margin properties for text positioning
            if (updateData.MarginLeft != 0)
            {
                styles["margin-left"] = FormatMarginValue(updateData.MarginLeft) + "px";
            }
            else
            {
                styles.Remove("margin-left");
            }

            if (updateData.MarginTop != 0)
            {
                styles["margin-top"] = FormatMarginValue(updateData.MarginTop) + "px";
            }
            else
            {
                styles.Remove("margin-top");
            }

            textElement.SetAttributeValue("style", BuildStyleString(styles));

            // Collect existing paragraph wrappers (direct <div> children of .text)
            List<HtmlNode> innerDivs = new List<HtmlNode>();
            // Only direct children named div count as paragraphs; text nodes and other elements
            // directly inside the text div are left where they are.
            foreach (HtmlNode node in textElement.ChildNodes)
            {
                if (node.Name == "div")
                {
                    innerDivs.Add(node);
                }
            }
            // Without direct div children the text is not written at all; only the text div's
            // style has changed.
            if (innerDivs.Count == 0)
            {
                return;
            }

            // The first paragraph's style is the base for every paragraph, so afterwards all
            // paragraphs share one style. Its line-height is dropped so the paragraphs inherit the
            // 1.2 set on the text div.
            Dictionary<string, string> innerStyles = new Dictionary<string, string>();
            if (innerDivs.Count > 0)
            {
                string firstInnerDivStyle = innerDivs[0].GetAttributeValue("style", "");
                innerStyles = ParseStyle(firstInnerDivStyle);
            }

            if (innerStyles.ContainsKey("line-height")) innerStyles.Remove("line-height");
            innerStyles["background-color"] = "rgba(255,255,255,0)";
            if (!string.IsNullOrEmpty(updateData.Color)) innerStyles["color"] = updateData.Color;
            if (!string.IsNullOrEmpty(updateData.FontSize)) innerStyles["font-size"] = updateData.FontSize;
            if (!string.IsNullOrEmpty(updateData.FontWeight)) innerStyles["font-weight"] = updateData.FontWeight;
            innerStyles["font-style"] = string.IsNullOrEmpty(updateData.FontStyle) ? "normal" : updateData.FontStyle;

            string textAlign = string.Empty;
            // This match is case-sensitive, so Left or RIGHT falls to Center here. In
            // ConvertToStickerHtml, ApplyStickerTextStyle later maps the first paragraph's
            // alignment case-insensitively.
            switch (updateData.TextAlign)
            {
                case "left":
                    textAlign = "Left";
                    break;

                case "right":
                    textAlign = "Right";
                    break;

                case "center":
                    textAlign = "Center";
                    break;

                default:
                    textAlign = "Center";
                    break;
            }
            innerStyles["text-align"] = textAlign;

            string commonInnerStyle = BuildStyleString(innerStyles);
            // The choice of one span per character is made from the paragraphs as they were,
            // before any are added or removed, and one span anywhere in them is enough.
            bool isCharStyle = innerDivs.Any(d =>
            {
                HtmlNodeCollection spans = d.SelectNodes(".//span");
                return spans != null && spans.Count > 0;
            });

            // Split text by lines
            string[] lines = (updateData.TextContent ?? "").Split('\n');

            // Adjust number of paragraph divs to match lines
            while (innerDivs.Count < lines.Length)
            {
                HtmlNode newDiv = HtmlNode.CreateNode("<div></div>");
                newDiv.SetAttributeValue("style", commonInnerStyle);
                textElement.AppendChild(newDiv);
                innerDivs.Add(newDiv);
            }
            while (innerDivs.Count > lines.Length)
            {
                textElement.RemoveChild(innerDivs[innerDivs.Count - 1]);
                innerDivs.RemoveAt(innerDivs.Count - 1);
            }

            if (isCharStyle)
            {
                string spanStyleTemplate = BuildSpanStyleTemplate(textElement, innerDivs, updateData);

                for (int i = 0; i < lines.Length; i++)
                {
                    HtmlNode div = innerDivs[i];
                    div.SetAttributeValue("style", commonInnerStyle);
                    div.ChildNodes.Clear();

                    // Each text element becomes its own span, so a surrogate pair or a letter with
                    // combining marks stays whole, and HtmlEncode escapes characters such as < and
                    // &. An empty line is written as a single br, which ParseTextContent reads
                    // back as an empty line.
                    if (lines[i].Length > 0)
                    {
                        StringInfo si = new StringInfo(lines[i]);
                        for (int c = 0; c < si.LengthInTextElements; c++)
                        {
                            string charStr = si.SubstringByTextElements(c, 1);
                            HtmlNode span = HtmlNode.CreateNode("<span style=\"" + spanStyleTemplate + "\"></span>");
                            span.InnerHtml = System.Net.WebUtility.HtmlEncode(charStr);
                            div.AppendChild(span);
                        }
                    }
                    else
                    {
                        div.AppendChild(HtmlNode.CreateNode("<br>"));
                    }
                }

            }
            else
            {
               
                // Without spans, the encoded line becomes the div's whole content, and an empty
                // line leaves the div empty.
                for (int i = 0; i < lines.Length; i++)
                {
                    HtmlNode div = innerDivs[i];
                    div.SetAttributeValue("style", commonInnerStyle);
                    div.InnerHtml = System.Net.WebUtility.HtmlEncode(lines[i]);
                }
            }
        }

        /// <summary>
        /// Returns display : inline-block, the same style for every span.
        /// </summary>
        private string BuildSpanStyleTemplate(HtmlNode textElement, List<HtmlNode> innerDivs, StickerObjectDataModel updateData)
        {
            Dictionary<string, string> spanStyles = new Dictionary<string, string>();
            spanStyles["display"] = "inline-block";
           

            return BuildStyleString(spanStyles);
        }

        /// <summary>
        /// Splits on semicolons, then only on the first colon, so a value that itself contains a
        /// colon stays whole. Parts without a colon are dropped, keys are compared
        /// case-sensitively, and a repeated key keeps its last value. For example, left: 10%;
        /// top:20% gives left mapped to 10% and top to 20%.
        /// </summary>
        private Dictionary<string, string> ParseStyle(string styleString)
        {
            Dictionary<string, string> styleDict = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(styleString))
            {
                return styleDict;
            }

            string[] styleParts = styleString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in styleParts)
            {
                string[] keyValue = part.Split(new[] { ':' }, 2);
                if (keyValue.Length == 2)
                {
                    string key = keyValue[0].Trim();
                    string value = keyValue[1].Trim();
                    styleDict[key] = value;
                }
            }

            return styleDict;
        }

        /// <summary>
        /// Joins declarations as key : value separated by a semicolon and a space, with no trailing
        /// semicolon, e.g. position : absolute; left : 10%. A null value is written as an empty
        /// declaration.
        /// </summary>
        private string BuildStyleString(Dictionary<string, string> styles)
        {
            return string.Join("; ", styles.Select(kvp => $"{kvp.Key} : {kvp.Value}"));
        }

        /// <summary>
        /// Strips only a trailing px, case-insensitively, and parses with the invariant culture; a
        /// value such as 2em or 50% fails and gives 0.
        /// </summary>
        private double ParseDimension(string dimension)
        {
            if (string.IsNullOrWhiteSpace(dimension))
            {
                return 0;
            }

            dimension = dimension.Trim().ToLower();
            if (dimension.EndsWith("px"))
            {
                dimension = dimension.Substring(0, dimension.Length - 2);
            }

            return double.TryParse(dimension, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// For example, 12.5% gives 12.5; a value with another unit fails to parse and gives 0.
        /// </summary>
        private double ParsePercent(string percent)
        {
            if (string.IsNullOrWhiteSpace(percent))
            {
                return 0;
            }

            percent = percent.Trim().ToLower();
            if (percent.EndsWith("%"))
            {
                percent = percent.Substring(0, percent.Length - 1);
            }

            return double.TryParse(percent, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// Reads only the first rotate(...) and takes its value in degrees, so rotate(-15deg) gives
        /// -15. Another unit such as 0.5turn fails to parse and gives 0.
        /// </summary>
        private double ParseRotation(string transform)
        {
            if (string.IsNullOrWhiteSpace(transform))
            {
                return 0;
            }

            Match rotateMatch = Regex.Match(transform, @"rotate\(([^)]+)\)");
            if (rotateMatch.Success)
            {
                string rotateValue = rotateMatch.Groups[1].Value.Trim().ToLower();
                if (rotateValue.EndsWith("deg"))
                {
                    rotateValue = rotateValue.Substring(0, rotateValue.Length - 3);
                }

                return double.TryParse(rotateValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
            }

            return 0;
        }

        /// <summary>
        /// Reads the first scale(...) call. A single value sets both axes, so scale(1.5) gives 1.5
        /// and 1.5, while scale(2, 3) gives 2 and 3. The pattern needs the parenthesis right after
        /// scale, so scaleX(2) is not read. When the second value is missing or fails to parse, Y
        /// takes X's value.
        /// </summary>
        private void ParseScale(string transform, out double scaleX, out double scaleY)
        {
            scaleX = 1;
            scaleY = 1;

            if (string.IsNullOrWhiteSpace(transform))
            {
                return;
            }

            Match scaleMatch = Regex.Match(transform, @"scale\(([^)]+)\)");
            if (scaleMatch.Success)
            {
                string scaleValues = scaleMatch.Groups[1].Value.Trim();
                string[] scaleParts = scaleValues.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (scaleParts.Length >= 1 && double.TryParse(scaleParts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double x))
                {
                    scaleX = x;
                }

                if (scaleParts.Length >= 2 && double.TryParse(scaleParts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                {
                    scaleY = y;
                }
                else
                {
                    scaleY = scaleX;
                }
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so 1.5 is read with a dot whatever the system
        /// culture; null or unparsable text gives 0.
        /// </summary>
        private double ParseDouble(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// Whole numbers print without decimals, so 120.0 gives 120. Others print with up to ten
        /// decimals and trailing zeros trimmed, so 12.5 gives 12.5.
        /// </summary>
        private string FormatDimension(double value)
        {
            if (value == Math.Truncate(value))
            {
                return value.ToString("F0", CultureInfo.InvariantCulture);
            }
            return value.ToString("F10", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// Rounds to four decimals before trimming, so 33.333333 gives 33.3333 and 50 gives 50. The
        /// dot stops the zero trim, so 0 gives 0 rather than an empty string.
        /// </summary>
        private string FormatPercent(double value)
        {
            return value.ToString("F4", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// Follows the same rules as FormatDimension and is used for margin pixel values.
        /// </summary>
        private string FormatMarginValue(double value)
        {
            if (value == Math.Truncate(value))
            {
                return value.ToString("F0", CultureInfo.InvariantCulture);
            }
            return value.ToString("F10", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// Adds the stylesheet link only once, since any link whose href contains css/fonts.css
        /// counts as present. With no head element, a new head becomes the first child of the
        /// document node.
        /// </summary>
        private void EnsureFontsCssLink(HtmlDocument doc)
        {
            HtmlNode fontsLink = doc.DocumentNode.SelectSingleNode("//link[contains(@href, 'css/fonts.css')]");
            if (fontsLink != null)
            {
                return;
            }

            HtmlNode headNode = doc.DocumentNode.SelectSingleNode("//head");
            if (headNode == null)
            {
                headNode = HtmlNode.CreateNode("<head></head>");
                doc.DocumentNode.PrependChild(headNode);
            }

            HtmlNode linkNode = HtmlNode.CreateNode("<link href=\"css/fonts.css\" rel=\"stylesheet\"/>");
            headNode.AppendChild(linkNode);
        }

        /// <summary>
        /// Wraps the load handler so init runs only after document.fonts.ready resolves, that is,
        /// after the document's fonts have loaded. Only the exact original call text is replaced,
        /// so a second pass finds nothing to change.
        /// </summary>
        private void ReplaceLoadEventListener(HtmlDocument doc)
        {
            HtmlNodeCollection scriptNodes = doc.DocumentNode.SelectNodes("//script");
            if (scriptNodes == null)
            {
                return;
            }

            foreach (HtmlNode scriptNode in scriptNodes)
            {
                if (scriptNode.InnerHtml.Contains("window.addEventListener(\"load\", init, false);"))
                {
                    scriptNode.InnerHtml = scriptNode.InnerHtml.Replace(
                        "window.addEventListener(\"load\", init, false);",
                        "window.addEventListener(\"load\", function() { document.fonts.ready.then(function() { init(); }); }, false);"
                    );
                }
            }
        }

        /// <summary>
        /// Null, empty, transparent and rgba with alpha 0 count as transparent. For example,
        /// rgba(0, 0, 0, 0) and rgba(0,0,0,0.0) are transparent, while rgba(0,0,0,0.5), any rgb
        /// value and any hex color are not. Callers rely on the null case so that unset values
        /// never override.
        /// </summary>
        private bool IsTransparentColor(string color)
        {
            if (string.IsNullOrEmpty(color)) return true;
            string c = color.Trim().ToLowerInvariant();
            if (c == "transparent") return true;
            var m = Regex.Match(c, @"rgba\(\s*\d+\s*,\s*\d+\s*,\s*\d+\s*,\s*([0-9.]+)\s*\)");
            if (m.Success && float.TryParse(m.Groups[1].Value, out var a) && a == 0) return true;
            return false;
        }
    }
}
