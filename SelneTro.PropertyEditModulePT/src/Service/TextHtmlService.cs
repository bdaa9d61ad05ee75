/*
 * Reads and rewrites the inline-styled HTML of text boxes and SVG panels using HtmlAgilityPack.
 * Parsing walks each div whose class is exactly textBox, then its text layers, line divs and
 * character spans, and turns their inline style declarations into TextObjectDataModel and
 * TextLayerDataModel values; SVG panels are read into SvgObjectDataModel the same way. Updating
 * loads the original HTML again and finds the node each model points at by segment, layer or list
 * position. It then merges the new values into the parsed style dictionary and writes it back,
 * rebuilding text as one span per text element. Both directions share ParseStyle and
 * BuildStyleStringOriginal, and numbers are parsed and written with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using HtmlAgilityPack;
using SelneTro.PropertyEditModulePT.Models;

namespace SelneTro.PropertyEditModulePT.Service
{
    /// <summary>
    /// 텍스트 HTML 파싱 및 생성 서비스
    /// </summary>
    internal class TextHtmlService
    {
        /// <summary>
        /// HTML을 파싱하여 첫 번째 TextObjectData 객체로 변환 (하위 호환성)
        /// </summary>
        public TextObjectDataModel ParseHtml(string htmlContent, string mainId)
        {
            // Delegates to the multi-segment parser and keeps only segment 0; when the HTML is
            // blank or has no textBox div, the null-conditional passes that null through.
            var list = ParseHtmlMultiple(htmlContent, mainId);
            return list?.FirstOrDefault();
        }

        /// <summary>
        /// HTML을 파싱하여 모든 TextObjectData 객체 리스트로 변환
        /// </summary>
        public List<TextObjectDataModel> ParseHtmlMultiple(string htmlContent, string mainId)
        {
            // Blank input and a document with no textBox div both return null rather than an empty
            // list, so callers must check for null.
            if (string.IsNullOrWhiteSpace(htmlContent))
                return null;

            var doc = new HtmlDocument();
            doc.LoadHtml(htmlContent);

            // 모든 텍스트 세그먼트 찾기 (class="textBox")
            var textBoxNodes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            // The class match is exact, so a div whose class attribute holds textBox plus other
            // classes is not picked up; SelectNodes gives null rather than an empty collection
            // when nothing matches.
            if (textBoxNodes == null || textBoxNodes.Count == 0)
                return null;

            var dataModels = new List<TextObjectDataModel>();

            // 모든 세그먼트 파싱
            for (int i = 0; i < textBoxNodes.Count; i++)
            {
                // Each segment's Id combines mainId with its document-order index, for example
                // mainId "m1" gives "m1_0", "m1_1"; SegmentIndex keeps the same index so
                // UpdateHtmlContent can locate the same box later.
                var dataModel = new TextObjectDataModel
                {
                    MainId = mainId,
                    SegmentIndex = i,
                    Id = $"{mainId}_{i}"
                };

                // 위치 및 크기 파싱
                ParsePositionAndSize(textBoxNodes[i], dataModel);

                // 스타일 속성 파싱
                ParseStyleProperties(textBoxNodes[i], dataModel);

                // 텍스트 레이어 파싱
                ParseTextLayers(doc, textBoxNodes[i], dataModel);

                dataModels.Add(dataModel);
            }

            return dataModels;
        }

        /// <summary>
        /// 위치 및 크기 파싱
        /// </summary>
        private void ParsePositionAndSize(HtmlNode textBox, TextObjectDataModel model)
        {
            // A missing style attribute becomes an empty string, which ParseStyle turns into an
            // empty dictionary, so every lookup below falls back to its default.
            string style = textBox.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 기본 크기
            string width = styles.GetValueOrDefault("width", "0px");
            // Width and height are read as pixels: ParseDimension strips only a px suffix, so a
            // value like "50%" fails to parse and gives 0.
            string height = styles.GetValueOrDefault("height", "0px");
            model.BaseWidth = ParseDimension(width);
            model.BaseHeight = ParseDimension(height);

            // 위치 (백분율)
            string left = styles.GetValueOrDefault("left", "0%");
            // Left and top are kept as percentages of the container; "12.5%" becomes 12.5, and a
            // missing value gives 0.
            string top = styles.GetValueOrDefault("top", "0%");
            model.LeftPercent = ParsePercent(left);
            model.TopPercent = ParsePercent(top);

            // 회전
            string transform = styles.GetValueOrDefault("-webkit-transform",
                             styles.GetValueOrDefault("transform", ""));
            // The prefixed -webkit-transform wins over transform when both exist; only a
            // rotate(...) term inside it is read, so "rotate(30deg) scale(2)" gives 30.
            model.Rotation = ParseRotation(transform);

            // 파싱 정보
            bool sameText = textBox.GetAttributeValue("sameText", false);
            // A missing sameText or mainText attribute leaves the matching flag false.
            model.SameText = sameText;

            bool isMainText = textBox.GetAttributeValue("mainText", false);
            model.MainText = isMainText;
        }

        /// <summary>
        /// 스타일 속성 파싱
        /// </summary>
        private void ParseStyleProperties(HtmlNode textBox, TextObjectDataModel model)
        {
            // The textBox style is parsed again here, independently of ParsePositionAndSize;
            // background defaults to "transparent" and opacity to the string "1", stored as text
            // rather than a number.
            string style = textBox.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 배경 색상
            model.BackgroundColor = styles.GetValueOrDefault("background-color", "transparent");

            // 불투명도
            model.Opacity = styles.GetValueOrDefault("opacity", "1");
        }

        /// <summary>
        /// 텍스트 레이어들 파싱 (복수 레이어 지원)
        /// </summary>
        private void ParseTextLayers(HtmlDocument doc, HtmlNode textBox, TextObjectDataModel model)
        {
            // The list is replaced on every call, so the model ends with a fresh layer list,
            // possibly empty, even when no layer div is found.
            model.TextLayers = new List<TextLayerDataModel>();

            // 모든 텍스트 레이어 찾기
            // CEP 포함 텍스트 추가의 경우: text text-element-0 형식
            // 일반 텍스트 추가의 경우: text 형식
            var textLayerNodes = textBox.SelectNodes(".//div[contains(@class, 'text') or contains(@class, 'text-element-')]");
            // Matching is by class substring, so any descendant div whose class contains "text"
            // counts as a layer, in document order; UpdateTextLayers reuses this XPath as its
            // positional fallback, which keeps layer indices aligned between parsing and updating.
            if (textLayerNodes == null)
                return;

            int layerIndex = 0;
            foreach (var textLayer in textLayerNodes)
            {
                // layerIndex advances only for layers actually added, so indices stay contiguous
                // in the output list.
                var layerData = ParseTextLayer(doc, textLayer, layerIndex);
                if (layerData != null)
                {
                    model.TextLayers.Add(layerData);
                    layerIndex++;
                }
            }
        }

        /// <summary>
        /// 개별 텍스트 레이어 파싱
        /// </summary>
        private TextLayerDataModel ParseTextLayer(HtmlDocument doc, HtmlNode textLayer, int layerIndex)
        {
            var layerData = new TextLayerDataModel
            {
                LayerIndex = layerIndex
            };

            string style = textLayer.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 폰트 정보
            layerData.FontFamily = styles.GetValueOrDefault("font-family",
                                  "Arial").EncodeFontFamily();
            // Defaults when the layer style lacks a value are an Arial font, a 130px size, normal
            // weight and style, left alignment, no text shadow and a transparent background; child
            // divs below and character spans in ParseTextLines may override them.
            layerData.FontSize = styles.GetValueOrDefault("font-size", "130px");
            layerData.FontWeight = styles.GetValueOrDefault("font-weight", "normal");
            layerData.FontStyle = styles.GetValueOrDefault("font-style", "normal");
            // Null is passed as the default here, so a layer without line-height hands null to
            // LineHeightNormalTo12.
            layerData.LineHeight = styles.GetValueOrDefault("line-height", null).LineHeightNormalTo12();

            // 하위 스팬의 color를 기본값으로 설정(스팬이 없는 경우에 대비)
            string textColor = styles.GetValueOrDefault("color", "rgba(255, 255, 255, 1)");
            layerData.TextAlign = styles.GetValueOrDefault("text-align", "left");
            layerData.TextShadow = styles.GetValueOrDefault("text-shadow", "none");
            layerData.backgroundColor = styles.GetValueOrDefault("background-color", "transparent");


            // "./div" selects only the direct child divs of the layer, in order.
            var childNodes = textLayer.SelectNodes("./div");
            if (childNodes != null)
            {
                // Background, font and alignment are overwritten by each child that declares them,
                // so the last such child wins. Colour comes from the first child that declares
                // one, and the break there also stops reading any later child: with children A
                // (color red) then B (text-align center), B's alignment is never read.
                foreach (var child in childNodes)
                {
                    string childStyle = child.GetAttributeValue("style", "");
                    var childStyles = ParseStyle(childStyle);

                    if (childStyles.TryGetValue("background-color", out var childbackgroundColor))
                    {
                        layerData.backgroundColor = childbackgroundColor;
                    }
                    if (childStyles.TryGetValue("font-family", out var childFontFamily))
                    {
                        layerData.FontFamily = childFontFamily.EncodeFontFamily();
                    }
                    if (childStyles.TryGetValue("text-align", out var childTextAlign))
                    {
                        layerData.TextAlign = childTextAlign;
                    }
                    if (childStyles.TryGetValue("color", out var childTextColor))
                    {
                        textColor = childTextColor;
                        break;
                    }
                }
            }

            // Assigned after the loop so the layer's own colour survives when no child declares
            // one; ParseTextLines can still replace it from a span.
            layerData.Color = textColor;

            // 스케일
            string transform = styles.GetValueOrDefault("-webkit-transform",
                             styles.GetValueOrDefault("transform", ""));
            // Both scales default to 1, and a single-value scale applies to both axes, e.g.
            // "scale(1.5)" gives 1.5 and 1.5.
            ParseScale(transform, out double scaleX, out double scaleY);
            layerData.ScaleX = scaleX;
            layerData.ScaleY = scaleY;

            // 마진
            string marginLeft = styles.GetValueOrDefault("margin-left", "0px");
            string marginTop = styles.GetValueOrDefault("margin-top", "0px");
            // Margins are pixel offsets; a missing or non-px margin gives 0, which
            // UpdateTextLayerStyle later treats as removing the property.
            layerData.MarginLeft = ParseDimension(marginLeft);
            layerData.MarginTop = ParseDimension(marginTop);

            // 특수 효과 데이터 파싱
            ParseTextEffects(textLayer, styles, layerData);

            // 텍스트 라인들 파싱
            layerData.TextLines = ParseTextLines(doc, textLayer, layerData);

            return layerData;
        }

        /// <summary>
        /// 텍스트 특수 효과 파싱
        /// </summary>
        private void ParseTextEffects(HtmlNode textLayer, Dictionary<string, string> styles, TextLayerDataModel layerData)
        {
            // 데이터 속성 체크
            string shadowAttr = textLayer.GetAttributeValue("data-shadow", "false");
            // Effect flags come from data-* attributes compared with the exact lowercase string
            // "true"; a missing attribute, "True" or "1" all count as off.
            string glowAttr = textLayer.GetAttributeValue("data-glow", "false");
            string strokeAttr = textLayer.GetAttributeValue("data-stroke", "false");

            // 그림자 효과
            layerData.HasShadow = shadowAttr == "true";
            // Shadow parameters are read only when the flag is on; otherwise they keep the model's
            // defaults. Colour and blur keep their CSS text, while distance and angle become
            // numbers with the unit stripped, e.g. "4px" gives 4.
            if (layerData.HasShadow)
            {
                layerData.ShadowColor = GetCssVariable(styles, "--shadow-color");
                layerData.ShadowBlur = GetCssVariable(styles, "--shadow-blur");
                layerData.ShadowDist = ParseDouble(GetCssVariable(styles, "--shadow-dist"));
                layerData.ShadowAngle = ParseDouble(GetCssVariable(styles, "--shadow-angle"));
            }

            // 글로우 효과
            layerData.HasGlow = glowAttr == "true";
            if (layerData.HasGlow)
            {
                layerData.GlowColor = GetCssVariable(styles, "--glow-color");
                layerData.GlowBlur = GetCssVariable(styles, "--glow-blur");
                layerData.GlowDist = ParseDouble(GetCssVariable(styles, "--glow-dist"));
                layerData.GlowAngle = ParseDouble(GetCssVariable(styles, "--glow-angle"));
            }

            // 테두리 효과
            layerData.HasStroke = strokeAttr == "true";
            // Unlike shadow and glow, stroke width and colour are read whether or not data-stroke
            // is true, so a disabled stroke still carries its last values.
            layerData.StrokeWidth = GetCssVariable(styles, "--stroke-width");
            layerData.StrokeColor = GetCssVariable(styles, "--stroke-color");
        }

        /// <summary>
        /// CSS 변수 값 가져오기
        /// </summary>
        private string GetCssVariable(Dictionary<string, string> styles, string varName)
        {
            // Custom property names must match exactly as written, leading "--" included; a value
            // that is present but blank is treated like a missing one and gives null.
            if (styles.TryGetValue(varName, out string value))
            {
                return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            }
            return null;
        }

        /// <summary>
        /// 숫자 파싱 (단위 제거)
        /// </summary>
        private double ParseDouble(string value)
        {
            // Blank or unparsable input gives 0, so callers cannot tell a real 0 from bad data.
            if (string.IsNullOrWhiteSpace(value))
                return 0;

            // 단위 제거 (px, em, % 등)
            value = value.Trim();
            value = value.ToLower();

            // Only a trailing suffix from this list is removed, after trimming and lowercasing;
            // "30DEG" becomes "30".
            string[] units = { "px", "em", "rem", "%", "deg", "rad", "grad", "turn" };
            foreach (var unit in units)
            {
                if (value.EndsWith(unit))
                {
                    value = value.Substring(0, value.Length - unit.Length);
                    break;
                }
            }

            // TryParse uses the invariant culture, as the writers do. Only the first matching
            // suffix is removed, in list order.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return result;

            return 0;
        }

        /// <summary>
        /// 텍스트 라인들 파싱
        /// </summary>
        private List<string> ParseTextLines(HtmlDocument doc, HtmlNode textLayer, TextLayerDataModel layerData)
        {
            var textLines = new List<string>();

            // ".//div" takes every descendant div of the layer, not only direct children, in
            // document order; each one adds one entry to the returned list.
            var lineNodes = textLayer.SelectNodes(".//div");
            if (lineNodes == null)
                return textLines;

            foreach (var lineNode in lineNodes)
            {
                // ".//span" likewise collects spans at any depth under the line div.
                var charSpans = lineNode.SelectNodes(".//span");
                //span이 품함되어지지 않았다면, span으로 감쌀수있도록 처리.
                if (charSpans == null || charSpans.Count == 0)
                {
                    // A line div with no span gets a placeholder collection holding one empty
                    // span, so that line adds an empty string to the list instead of being
                    // skipped.
                    charSpans = new HtmlNodeCollection(lineNode);
                    var span = doc.CreateElement("span");
                    span.SetAttributeValue("style", "display: inline-block;");
                    span.SetAttributeValue("class", "char-span");
                    span.InnerHtml = "";
                    charSpans.Add(span);
                }

                if (charSpans != null)
                {
                    string lineText = "";

                    // Each span's style overwrites the layer's font size, colour, style, weight
                    // and background, so after all lines are read the layer holds the value of the
                    // last span that declared each property; spans at 40px then 60px leave
                    // FontSize "60px".
                    foreach (var charSpan in charSpans)
                    {
                        string charStyle = charSpan.GetAttributeValue("style", "");
                        var charStyles = ParseStyle(charStyle);

                        // 글자의 스타일을 레이어 스타일에 반영
                        if (charStyles.TryGetValue("font-size", out var charFontSize))
                        {
                            layerData.FontSize = charFontSize;
                        }
                        if (charStyles.TryGetValue("color", out var charColor))
                        {
                            layerData.Color = charColor;
                        }
                        if (charStyles.TryGetValue("font-style", out var charFontStyle))
                        {
                            layerData.FontStyle = charFontStyle;
                        }
                        if (charStyles.TryGetValue("font-weight", out var charFontWeight))
                        {
                            layerData.FontWeight = charFontWeight;
                        }
                        if (charStyles.TryGetValue("background-color", out var charbackgroundColor))
                        {
                            layerData.backgroundColor = charbackgroundColor;
                        }

                        lineText += charSpan.InnerText;
                    }
                    // The joined text is HTML-decoded and non-breaking spaces become ordinary
                    // spaces, so "a&nbsp;b" is stored as "a b".
                    textLines.Add(System.Web.HttpUtility.HtmlDecode(lineText).Replace('\u00A0', ' '));
                }
            }

            return textLines;
        }

        /// <summary>
        /// 기존 HTML을 업데이트 데이터로 수정 (단일 모델, 하위 호환성)
        /// </summary>
        public string UpdateHtmlContent(string originalHtml, TextObjectDataModel updateData)
        {
            // Wraps the single model in a list; with no SegmentIndex it targets the first textBox.
            return UpdateHtmlContent(originalHtml, new List<TextObjectDataModel>() { updateData });
        }

        /// <summary>
        /// 기존 HTML을 업데이트 데이터 리스트로 수정 (여러 세그먼트 지원)
        /// </summary>
        public string UpdateHtmlContent(string originalHtml, List<TextObjectDataModel> updateDataList)
        {
            // The original HTML is parsed afresh on each call, and the result is the whole
            // serialized document, so the node changes made here reach the caller only through the
            // returned string.
            var doc = new HtmlDocument();
            doc.LoadHtml(originalHtml);

            // 모든 텍스트 세그먼트 찾기
            var textBoxNodes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            // When no textBox div exists, the input string is returned as it is, without the fonts
            // link or the script change below.
            if (textBoxNodes == null || textBoxNodes.Count == 0)
                return originalHtml;

            // 각 업데이트 데이터 처리
            foreach (var updateData in updateDataList)
            {
                // SegmentIndex 결정
                var targetSegment = DetermineTargetTextBox(textBoxNodes, updateData);
                if (targetSegment == null)
                    continue;

                // 해당 세그먼트만 업데이트
                UpdateTextBoxStyle(targetSegment, updateData);
                // Layer HTML is rewritten only when the model carries layers; with a null or empty
                // list only the box style changes.
                if (updateData.TextLayers != null && updateData.TextLayers.Count > 0)
                    UpdateTextLayers(targetSegment, updateData.TextLayers);
            }

            // 필수 요소 추가
            EnsureFontsCssLink(doc);
            // These run once after all segments are updated and act on the whole document, however
            // many models were applied.
            ReplaceLoadEventListener(doc);

            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// TextObjectData에 맞는 textBox 노드 결정
        /// </summary>
        private HtmlNode DetermineTargetTextBox(HtmlNodeCollection textBoxes, TextObjectDataModel updateData)
        {
            // SegmentIndex로 찾기
            if (updateData.SegmentIndex.HasValue)
            {
                // An index at or past the box count falls back to the first box rather than
                // failing: with three boxes, SegmentIndex 5 updates box 0.
                if (updateData.SegmentIndex.Value < textBoxes.Count)
                    return textBoxes[updateData.SegmentIndex.Value];
            }

            // SegmentIndex가 없으면 첫 번째 textBox 반환 (하위 호환성)
            return textBoxes.Count > 0 ? textBoxes[0] : null;
        }

        /// <summary>
        /// textBox 스타일 업데이트
        /// </summary>
        private void UpdateTextBoxStyle(HtmlNode textBox, TextObjectDataModel updateData)
        {
            // The existing style is merged, not replaced: properties the model does not cover
            // stay, and the ones set below overwrite theirs.
            string style = textBox.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            styles["position"] = "absolute";

            // 크기
            styles["width"] = FormatDimension(updateData.BaseWidth) + "px";
            styles["height"] = FormatDimension(updateData.BaseHeight) + "px";

            // 위치 (백분율로 변환)
            styles["left"] = FormatPercent(updateData.LeftPercent) + "%";
            styles["top"] = FormatPercent(updateData.TopPercent) + "%";

            // 회전
            styles["-webkit-transform"] = $"rotate({updateData.Rotation.ToString(CultureInfo.InvariantCulture)}deg)";
            styles["transform"] = $"rotate({updateData.Rotation.ToString(CultureInfo.InvariantCulture)}deg)";

            // 배경 색상 (텍스트 박스 자체의 배경색)
            if (!string.IsNullOrEmpty(updateData.BackgroundColor))
            {
                styles["background-color"] = updateData.BackgroundColor;
            }

            // 불투명도
            styles["opacity"] = updateData.Opacity;

            // 새 스타일 문자열 생성 및 적용
            string newStyle = BuildStyleStringOriginal(styles);
            textBox.SetAttributeValue("style", newStyle);
        }

        /// <summary>
        /// 숫자 포맷팅
        /// </summary>
        private string FormatDimension(double value)
        {
            // "F4" rounds to four decimals, then trailing zeros and a bare dot are trimmed:
            // 12.50004 gives "12.5000" then "12.5", and 100 gives "100.0000" then "100". The two
            // formatters below use the same scheme.
            return value.ToString("F4", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// 백분율 포맷팅
        /// </summary>
        private string FormatPercent(double value)
        {
            return value.ToString("F4", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// 마진 값 포맷팅
        /// </summary>
        private string FormatMarginValue(double value)
        {
            return value.ToString("F4", CultureInfo.InvariantCulture).TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// 텍스트 레이어들 업데이트
        /// </summary>
        private void UpdateTextLayers(HtmlNode textBox, List<TextLayerDataModel> textLayers)
        {
            // Each layer model is located in the box on its own; a model whose node cannot be
            // found is skipped without error.
            foreach (var layerData in textLayers)
            {
                // text-element-0 클래스로도 찾을 수 있도록 XPath 수정
                string xpath;
                // Layer 0 must carry both "text" and "text-element-0" in its class, while other
                // layers match on "text-element-N" alone.
                if (layerData.LayerIndex == 0)
                {
                    // layerIndex가 0이면 text 및 text-element-0 클래스 찾기
                    xpath = ".//div[contains(@class, 'text') and contains(@class, 'text-element-0')]";
                }
                else
                {
                    // layerIndex가 0이 아니면 text-element-N 찾기
                    xpath = $".//div[contains(@class, 'text-element-{layerData.LayerIndex}')]";
                }

                var textLayer = textBox.SelectSingleNode(xpath);
                if (textLayer == null)
                {
                    // text-element 클래스가 없으면 일반 text 클래스로 찾기 (CEP 생성 텍스트)
                    var allTextLayers = textBox.SelectNodes(".//div[contains(@class, 'text') or contains(@class, 'text-element-')]");
                    if (allTextLayers != null && layerData.LayerIndex < allTextLayers.Count)
                    {
                        textLayer = allTextLayers[layerData.LayerIndex];
                    }
                }

                if (textLayer != null)
                {
                    // Style is written before content, and UpdateTextContent empties the layer's
                    // inner HTML, so the child divs and spans the old layer held are discarded.
                    UpdateTextLayerStyle(textLayer, layerData);
                    UpdateTextContent(textLayer, layerData);
                }
            }
        }

        /// <summary>
        /// 텍스트 레이어 스타일 업데이트
        /// </summary>
        private void UpdateTextLayerStyle(HtmlNode textLayer, TextLayerDataModel layerData)
        {
            // Existing declarations, including the effect custom properties, are kept unless they
            // are overwritten or removed below.
            string style = textLayer.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 폰트 정보
            styles["position"] = "absolute";
            styles["resize"] = "none";
            styles["white-space"] = "pre"; // 설정해두지 않으면 전체 문장이 한줄로 길게 인식되어 저장된다. 다운로드 등에서 문장이 길게 출력되는 현상이 발생한다.
            // The layer's own background is always written as transparent, whatever
            // backgroundColor the model holds.
            styles["background-color"] = "transparent";

            styles["font-family"] = layerData.FontFamily.EncodeFontFamily();
            styles["font-size"] = layerData.FontSize;
            styles["font-weight"] = layerData.FontWeight;

            // 폰트 스타일 강제 체크: null이 아닌 경우 저장하며, 만약 값이 null이면 "normal"로 고정합니다.
            styles["font-style"] = layerData.FontStyle ?? "normal";

            // LineHeight passes through LineHeightNormalTo12 again on the way out, as it did when
            // it was parsed.
            styles["line-height"] = layerData.LineHeight.LineHeightNormalTo12();
            styles["color"] = layerData.Color;

            // 워드프레스 텍스트 미리보기 출력시 텍스트의 widht, height가 null이 되면서 뷰에 텍스트가 출력되지 않는 현상 때문에
            // SelneTro 에디터가 좀 더 여유롭게 텍스트를 다루도록 1px을 강제 할 수 있도록 조치하고 있다.
            styles["min-width"] = "1px";
            styles["min-height"] = "1px";

            styles["text-align"] = layerData.TextAlign;

            // 스케일
            string scaleXStr = layerData.ScaleX.ToString("F4", CultureInfo.InvariantCulture);
            string scaleYStr = layerData.ScaleY.ToString("F4", CultureInfo.InvariantCulture);
            if (Math.Abs(layerData.ScaleX - layerData.ScaleY) < 0.0001)
            {
                styles["-webkit-transform"] = $"scale({scaleXStr}, {scaleXStr})";
                styles["transform"] = $"scale({scaleXStr}, {scaleXStr})";
            }
            else
            {
                styles["-webkit-transform"] = $"scale({scaleXStr}, {scaleYStr})";
                styles["transform"] = $"scale({scaleXStr}, {scaleYStr})";
            }

            // 마진
            if (layerData.MarginLeft != 0)
                styles["margin-left"] = FormatMarginValue(layerData.MarginLeft) + "px";
            else
                styles.Remove("margin-left");

            // A zero margin removes the property rather than writing "0px"; non-zero values use
            // the trimmed format, e.g. -3.25 gives "-3.25px".
            if (layerData.MarginTop != 0)
                styles["margin-top"] = FormatMarginValue(layerData.MarginTop) + "px";
            else
                styles.Remove("margin-top");

            // 텍스트 그림자와 테두리
            if (!string.IsNullOrEmpty(layerData.TextShadow) && layerData.TextShadow != "none")
                styles["text-shadow"] = layerData.TextShadow;
            else
                styles.Remove("text-shadow");

            // WordPress 텍스트 미리보기 출력에서 width, height가 null이 되어 뷰 출력 문제를 방지하기 위해 css 편집기 출력을 위해 제거한다.
            if (styles.ContainsKey("width"))
            {
                styles.Remove("width");
            }
            if (styles.ContainsKey("height"))
            {
                styles.Remove("height");
            }

            // 스타일 문자열 생성 및 적용
            string newStyle = BuildStyleStringOriginal(styles);
            // Effects are applied after the new style is stored because each SetCssVariable call
            // reads the style attribute again.
            textLayer.SetAttributeValue("style", newStyle);

            // 특수 효과 설정
            UpdateTextEffects(textLayer, layerData);
        }

        /// <summary>
        /// 텍스트 특수 효과 설정
        /// </summary>
        private void UpdateTextEffects(HtmlNode textLayer, TextLayerDataModel layerData)
        {
            // 데이터 속성 설정
            if (layerData.HasShadow)
            {
                // Turning an effect off only sets its flag to "false"; its variables already in
                // the style are left as they are.
                textLayer.SetAttributeValue("data-shadow", "true");
                // CSS 변수 설정
                SetCssVariable(textLayer, "--shadow-color", layerData.ShadowColor ?? "rgba(0,0,0,1)");
                SetCssVariable(textLayer, "--shadow-blur", layerData.ShadowBlur ?? "0px");
                // Distance and angle are written with two decimals and no unit, e.g. 4 becomes
                // "4.00", which ParseDouble reads back as 4.
                SetCssVariable(textLayer, "--shadow-dist", layerData.ShadowDist.ToString("F2", CultureInfo.InvariantCulture));
                SetCssVariable(textLayer, "--shadow-angle", layerData.ShadowAngle.ToString("F2", CultureInfo.InvariantCulture));
            }
            else
            {
                textLayer.SetAttributeValue("data-shadow", "false");
            }

            if (layerData.HasGlow)
            {
                textLayer.SetAttributeValue("data-glow", "true");
                // CSS 변수 설정
                SetCssVariable(textLayer, "--glow-color", layerData.GlowColor ?? "rgba(255,255,255,1)");
                SetCssVariable(textLayer, "--glow-blur", layerData.GlowBlur ?? "0px");
                SetCssVariable(textLayer, "--glow-dist", layerData.GlowDist.ToString("F2", CultureInfo.InvariantCulture));
                SetCssVariable(textLayer, "--glow-angle", layerData.GlowAngle.ToString("F2", CultureInfo.InvariantCulture));
            }
            else
            {
                textLayer.SetAttributeValue("data-glow", "false");
            }

            // The stroke defaults of 1px and #000000 stand in for a null width or colour, and only
            // while stroke is on.
            textLayer.SetAttributeValue("data-stroke", layerData.HasStroke ? "true" : "false");
            if (layerData.HasStroke)
            {
                // CSS 변수 설정
                SetCssVariable(textLayer, "--stroke-width", layerData.StrokeWidth ?? "1px");
                SetCssVariable(textLayer, "--stroke-color", layerData.StrokeColor ?? "#000000");
            }
        }

        /// <summary>
        /// CSS 변수 설정
        /// </summary>
        private void SetCssVariable(HtmlNode node, string varName, string value)
        {
            // inline 스타일에서 CSS 변수 업데이트
            string style = node.GetAttributeValue("style", "");
            // Each call parses and rewrites the whole style attribute, so several calls in a row
            // accumulate their variables.
            var styles = ParseStyle(style);
            styles[varName] = value;

            // 스타일 문자열 재구성 및 적용
            string newStyle = BuildStyleStringOriginal(styles);
            node.SetAttributeValue("style", newStyle);
        }

        /// <summary>
        /// 텍스트 콘텐츠 업데이트
        /// </summary>
        private void UpdateTextContent(HtmlNode textLayer, TextLayerDataModel layerData)
        {
            // 기존 라인 제거
            textLayer.InnerHtml = string.Empty;

            // Null or empty TextLines leave the layer empty, since its content was already
            // cleared.
            if (layerData.TextLines == null || layerData.TextLines.Count == 0)
                return;

            // 각 라인 재생성
            foreach (string lineText in layerData.TextLines)
            {
                // Each line becomes one div holding inline-block char-span spans, the structure
                // ParseTextLines reads back.
                var lineDiv = HtmlAgilityPack.HtmlNode.CreateNode("<div style=\"background-color : transparent;\"></div>");

                // 한글자씩 span으로 감싸기
                var stringInfo = new StringInfo(lineText);
                // Text elements keep surrogate pairs and combining marks together, so an emoji or
                // an accented letter gets one span, not several; an empty line gives a div with no
                // spans, which ParseTextLines reads back as "".
                for (int i = 0; i < stringInfo.LengthInTextElements; i++)
                {
                    string textElement = stringInfo.SubstringByTextElements(i, 1);
                    var charSpan = HtmlAgilityPack.HtmlNode.CreateNode(@"<span class=""char-span"" style=""display: inline-block;""></span>");

                    // Each character is HTML-encoded before insertion, so "<" is stored as an
                    // entity rather than parsed as markup; the parser decodes it again.
                    charSpan.InnerHtml = System.Net.WebUtility.HtmlEncode(textElement);
                    lineDiv.AppendChild(charSpan);
                }

                textLayer.AppendChild(lineDiv);
            }
        }

        /// <summary>
        /// 스티커를 텍스트로 변환
        /// </summary>
        public string ConvertStickerToTextHtml(string originalHtml, TextObjectDataModel updateData)
        {
            // 먼저 일반 업데이트 수행
            string updatedHtml = UpdateHtmlContent(originalHtml, updateData);

            // The updated HTML is parsed a second time so the sticker cleanup works on boxes that
            // already carry the new values.
            var doc = new HtmlDocument();
            doc.LoadHtml(updatedHtml);

            var textBoxNodes = doc.DocumentNode.SelectNodes("//div[@class='textBox']");
            if (textBoxNodes == null || textBoxNodes.Count == 0)
                return updatedHtml;

            // 스티커 특화 속성 제거
            foreach (var textBox in textBoxNodes)
            {
                // Sticker attributes are removed from every textBox, not only the one the model
                // targeted.
                textBox.Attributes.Remove("bubble_original_size");
                textBox.Attributes.Remove("bubble_content_rec");
                textBox.Attributes.Remove("scale_x");
                textBox.Attributes.Remove("scale_y");
                textBox.Attributes.Remove("transform_x");
                textBox.Attributes.Remove("transform_y");
                textBox.Attributes.Remove("alignment");
                textBox.Attributes.Remove("data-center-x");
                textBox.Attributes.Remove("data-center-y");
            }

            // 스크립트 수정 (InitTextBubbleMargin -> Inittextmargin)
            var scriptNodes = doc.DocumentNode.SelectNodes("//script");
            if (scriptNodes != null)
            {
                foreach (var scriptNode in scriptNodes)
                {
                    string scriptContent = scriptNode.InnerHtml;
                    if (scriptContent.Contains("InitTextBubbleMargin"))
                    {
                        // Only the exact call "InitTextBubbleMargin();", semicolon included, is
                        // renamed; other mentions of the name stay as they are.
                        scriptContent = scriptContent.Replace("InitTextBubbleMargin();", "Inittextmargin();");
                        scriptNode.InnerHtml = scriptContent;
                    }
                }
            }

            // 필수 요소 추가
            EnsureFontsCssLink(doc);
            // Repeating these is harmless: the fonts link from the first pass is found and kept,
            // and the load listener no longer contains the text being searched for.
            ReplaceLoadEventListener(doc);

            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// SVG 패널 파싱
        /// </summary>
        public List<SvgObjectDataModel> ParseSvgPanels(string htmlContent, string mainId)
        {
            // Blank input or a document with no matching panel returns null, as in
            // ParseHtmlMultiple.
            if (string.IsNullOrWhiteSpace(htmlContent))
                return null;

            var doc = new HtmlDocument();
            doc.LoadHtml(htmlContent);

            // svgPanel div 찾기 (svgPanel 또는 svgelement 클래스)
            var svgPanelNodes = doc.DocumentNode.SelectNodes("//div[contains(@class, 'svgPanel') or contains(@class, 'svgelement')]");
            // Panels are matched by class substring, so divs whose class contains svgPanel or
            // svgelement are both taken, in document order; UpdateSvgContent relies on this list
            // position.
            if (svgPanelNodes == null || svgPanelNodes.Count == 0)
                return null;

            var svgModels = new List<SvgObjectDataModel>();

            for (int i = 0; i < svgPanelNodes.Count; i++)
            {
                var svgPanel = svgPanelNodes[i];
                // Ids join mainId, "_svg_" and the position, e.g. "m1_svg_2".
                var svgModel = new SvgObjectDataModel
                {
                    Id = $"{mainId}_svg_{i}",
                    MainId = mainId
                };

                // svgPanel 스타일 파싱
                ParseSvgPanelStyle(svgPanel, svgModel);

                // SVG 내부 요소 파싱
                ParseSvgContent(svgPanel, svgModel);

                svgModels.Add(svgModel);
            }

            return svgModels;
        }

        /// <summary>
        /// SVG 패널 스타일 파싱
        /// </summary>
        private void ParseSvgPanelStyle(HtmlNode svgPanel, SvgObjectDataModel model)
        {
            string style = svgPanel.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 위치 및 크기
            model.LeftPercent = ParsePercent(styles.GetValueOrDefault("left", "0%"));
            // Unlike text boxes, panel width and height are read as percentages; a px value fails
            // ParsePercent and becomes 0.
            model.TopPercent = ParsePercent(styles.GetValueOrDefault("top", "0%"));
            model.WidthPercent = ParsePercent(styles.GetValueOrDefault("width", "0%"));
            model.HeightPercent = ParsePercent(styles.GetValueOrDefault("height", "0%"));

            // 회전
            string transform = styles.GetValueOrDefault("transform", "");
            // Only the unprefixed transform is read here, and TrimEnd strips any trailing run of
            // the letters d, e and g, so "45deg" gives 45.
            if (!string.IsNullOrEmpty(transform))
            {
                var rotateMatch = System.Text.RegularExpressions.Regex.Match(transform, @"rotate\(([^)]+)\)");
                if (rotateMatch.Success)
                {
                    string rotateValue = rotateMatch.Groups[1].Value.TrimEnd('d', 'e', 'g');
                    if (double.TryParse(rotateValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double rotation))
                        model.Rotation = rotation;
                }
            }

            // z-index
            if (int.TryParse(styles.GetValueOrDefault("z-index", "0"), out int zIndex))
                model.zIndex = zIndex;

            // 배경색 (background 또는 background-color 문자열 구성)
            string backgroundStr = styles.GetValueOrDefault("background", "");
            // A background shorthand takes precedence over background-color.
            string backgroundColor = styles.GetValueOrDefault("background-color", "");
            model.Background = !string.IsNullOrEmpty(backgroundStr) ? backgroundStr : backgroundColor;
        }

        /// <summary>
        /// SVG 내부 콘텐츠 파싱 (viewBox, preserveAspectRatio, path 등)
        /// </summary>
        private void ParseSvgContent(HtmlNode svgPanel, SvgObjectDataModel model)
        {
            // SVG 요소 찾기 (svg 태그)
            var svgNode = svgPanel.SelectSingleNode(".//svg");
            // Without an svg element only the panel style fields are set.
            if (svgNode == null)
                return;

            // viewBox 파싱 (viewBox 또는 viewbox)
            model.ViewBox = svgNode.GetAttributeValue("viewBox", "")
                         ?? svgNode.GetAttributeValue("viewbox", "");

            // preserveAspectRatio 파싱 (preserveAspectRatio 또는 preserveaspectratio)
            model.PreserveAspectRatio = svgNode.GetAttributeValue("preserveAspectRatio", "")
                                     ?? svgNode.GetAttributeValue("preserveaspectratio", "");

            // SVG 내부 HTML 전체 저장
            model.SvgContent = svgNode.InnerHtml;

            // SVG 스타일 파싱
            string svgStyle = svgNode.GetAttributeValue("style", "");
            var svgStyles = ParseStyle(svgStyle);

            // The svg element's own box defaults to full size at the panel's origin: 100% by 100%
            // at 0% left and top.
            model.SvgWidthPercent = ParsePercent(svgStyles.GetValueOrDefault("width", "100%"));
            model.SvgHeightPercent = ParsePercent(svgStyles.GetValueOrDefault("height", "100%"));
            model.SvgTopPercent = ParsePercent(svgStyles.GetValueOrDefault("top", "0%"));
            model.SvgLeftPercent = ParsePercent(svgStyles.GetValueOrDefault("left", "0%"));

            // svgchildelement 파싱
            var childElementNode = svgPanel.SelectSingleNode(".//div[contains(@class, 'svgchildelement')]");
            if (childElementNode != null)
            {
                // The id, inner HTML and raw style of the first descendant svgchildelement div are
                // kept as they are, and the style is also split into the numeric fields below.
                model.ChildElementId = childElementNode.GetAttributeValue("id", "");
                model.ChildElementContent = childElementNode.InnerHtml ?? "";
                model.ChildElementStyle = childElementNode.GetAttributeValue("style", "");

                var childStyles = ParseStyle(model.ChildElementStyle);
                model.ChildElementTopPercent = ParsePercent(childStyles.GetValueOrDefault("top", "0%"));
                model.ChildElementLeftPercent = ParsePercent(childStyles.GetValueOrDefault("left", "0%"));
                model.ChildElementWidthPercent = ParsePercent(childStyles.GetValueOrDefault("width", "100%"));
                model.ChildElementHeightPercent = ParsePercent(childStyles.GetValueOrDefault("height", "100%"));
                model.ChildElementBackgroundColor = childStyles.GetValueOrDefault("background-color", "")
                                                 + childStyles.GetValueOrDefault("background", "");
                model.ChildElementOpacity = childStyles.GetValueOrDefault("opacity", "1");

                string childTransform = childStyles.GetValueOrDefault("transform", "");
                string childWebkitTransform = childStyles.GetValueOrDefault("-webkit-transform", "");
                // When both transforms exist they are joined with a space, transform first;
                // otherwise whichever one is present is kept.
                if (!string.IsNullOrEmpty(childWebkitTransform))
                {
                    model.ChildElementTransform = string.IsNullOrEmpty(childTransform)
                        ? childWebkitTransform
                        : childTransform + " " + childWebkitTransform;
                }
                else
                {
                    model.ChildElementTransform = childTransform;
                }
            }
        }

        /// <summary>
        /// SVG 패널 업데이트된 HTML 생성
        /// </summary>
        public string UpdateSvgContent(string originalHtml, List<SvgObjectDataModel> svgDataList)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(originalHtml);

            var svgPanels = doc.DocumentNode.SelectNodes("//div[contains(@class, 'svgPanel') or contains(@class, 'svgelement')]");
            // Without matching panels the original string is returned unchanged.
            if (svgPanels == null || svgPanels.Count == 0)
                return originalHtml;

            // 각 SVG 패널 업데이트
            for (int i = 0; i < svgDataList.Count && i < svgPanels.Count; i++)
            {
                // Models and panels are paired by position, and surplus items on either side are
                // ignored; only the panel style changes, not the svg inside it.
                var svgPanel = svgPanels[i];
                var svgData = svgDataList[i];

                // svgPanel 스타일 업데이트
                UpdateSvgPanelStyle(svgPanel, svgData);
            }

            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// SVG 패널 스타일 업데이트
        /// </summary>
        private void UpdateSvgPanelStyle(HtmlNode svgPanel, SvgObjectDataModel data)
        {
            string style = svgPanel.GetAttributeValue("style", "");
            var styles = ParseStyle(style);

            // 위치 및 크기 업데이트
            styles["position"] = "absolute";
            // Position and size are all written back as percentages with the trimmed four-decimal
            // format.
            styles["left"] = FormatPercent(data.LeftPercent) + "%";
            styles["top"] = FormatPercent(data.TopPercent) + "%";
            styles["width"] = FormatPercent(data.WidthPercent) + "%";
            styles["height"] = FormatPercent(data.HeightPercent) + "%";

            // 회전
            if (data.Rotation != 0)
                styles["transform"] = $"rotate({Math.Round(data.Rotation, 2).ToString(CultureInfo.InvariantCulture)}deg)";
            else
                styles.Remove("transform");

            // 배경
            if (!string.IsNullOrEmpty(data.Background))
                styles["background"] = data.Background;

            // 스타일 문자열 재구성
            string newStyle = BuildStyleStringOriginal(styles);
            // A zero rotation removes transform entirely, and other values are rounded to two
            // decimals; a background is written only when non-empty, leaving the old one
            // otherwise.
            svgPanel.SetAttributeValue("style", newStyle);
        }

        /// <summary>
        /// 스타일 문자열 파싱
        /// </summary>
        private Dictionary<string, string> ParseStyle(string styleString)
        {
            var styles = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(styleString))
                return styles;

            // Empty segments from doubled or trailing semicolons are dropped, and each declaration
            // is split at its first colon only, so a value containing colons keeps them. Text with
            // no colon is ignored, a repeated property keeps its last value, and keys are
            // case-sensitive as written.
            string[] declarations = styleString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var declaration in declarations)
            {
                var parts = declaration.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    string key = parts[0].Trim();
                    string value = parts[1].Trim();
                    styles[key] = value;
                }
            }

            return styles;
        }

        /// <summary>
        /// 숫자 파싱 (px 단위 제거)
        /// </summary>
        private double ParseDimension(string dimension)
        {
            // Only a px suffix is stripped after trimming and lowercasing: "12.5PX" gives 12.5,
            // while "2em" gives 0.
            if (string.IsNullOrWhiteSpace(dimension))
                return 0;

            dimension = dimension.Trim().ToLower();
            if (dimension.EndsWith("px"))
                dimension = dimension.Substring(0, dimension.Length - 2);

            if (double.TryParse(dimension, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return result;

            return 0;
        }

        /// <summary>
        /// 백분율 파싱 (% 단위 제거)
        /// </summary>
        private double ParsePercent(string percent)
        {
            // Same pattern for a % suffix: " 33.3% " gives 33.3.
            if (string.IsNullOrWhiteSpace(percent))
                return 0;

            percent = percent.Trim().ToLower();
            if (percent.EndsWith("%"))
                percent = percent.Substring(0, percent.Length - 1);

            if (double.TryParse(percent, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                return result;

            return 0;
        }

        /// <summary>
        /// 회전 파싱 (rotate() 형식 지원)
        /// </summary>
        private double ParseRotation(string transform)
        {
            if (string.IsNullOrWhiteSpace(transform))
                return 0;

            // rotate(25deg) 또는 rotate(25) 형식
            var rotateMatch = System.Text.RegularExpressions.Regex.Match(transform, @"rotate\(([^)]+)\)");
            // The first rotate(...) in the string is used; "rotate(-15deg)" gives -15, while other
            // units such as rad fail to parse and give 0.
            if (rotateMatch.Success)
            {
                string rotateStr = rotateMatch.Groups[1].Value.Trim().ToLower();
                if (rotateStr.EndsWith("deg"))
                    rotateStr = rotateStr.Substring(0, rotateStr.Length - 3);

                if (double.TryParse(rotateStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double rotateVal))
                    return rotateVal;
            }

            return 0;
        }

        /// <summary>
        /// 스케일 파싱
        /// </summary>
        private void ParseScale(string transform, out double scaleX, out double scaleY)
        {
            scaleX = 1;
            scaleY = 1;

            if (string.IsNullOrWhiteSpace(transform))
                return;

            var scaleMatch = System.Text.RegularExpressions.Regex.Match(transform, @"scale\(([^)]+)\)");
            // Values inside scale(...) are split on commas, so "scale(2, 0.5)" gives 2 and 0.5;
            // when there is no second value, Y copies X.
            if (scaleMatch.Success)
            {
                string scaleStr = scaleMatch.Groups[1].Value.Trim();
                var scales = scaleStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (scales.Length >= 1 && double.TryParse(scales[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double sx))
                    scaleX = sx;
                if (scales.Length >= 2 && double.TryParse(scales[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double sy))
                    scaleY = sy;
                else
                    scaleY = scaleX;
            }
        }

        /// <summary>
        /// 스타일 문자열 생성
        /// </summary>
        private string BuildStyleString(Dictionary<string, string> styles)
        {
            return string.Join("; ", styles.Select(kvp => $"{kvp.Key}: {kvp.Value}"));
        }

        private string BuildStyleStringOriginal(Dictionary<string, string> styles)
        {
            // Writes each pair as "key : value", joined by "; ", in the dictionary's enumeration
            // order; ParseStyle trims the spaces, so the output reads back to the same dictionary.
            return string.Join("; ", styles.Select(kvp => $"{kvp.Key} : {kvp.Value}"));
        }

        /// <summary>
        /// fonts.css 링크 확인 및 추가
        /// </summary>
        private void EnsureFontsCssLink(HtmlDocument doc)
        {
            // Any link whose href contains "css/fonts.css" counts, so the link is added at most
            // once per document.
            var fontsLink = doc.DocumentNode.SelectSingleNode("//link[contains(@href, 'css/fonts.css')]");
            if (fontsLink != null)
                return;

            var headNode = doc.DocumentNode.SelectSingleNode("//head");
            if (headNode == null)
            {
                // A document without a head gets a new one prepended at the top level.
                headNode = HtmlAgilityPack.HtmlNode.CreateNode("<head></head>");
                doc.DocumentNode.PrependChild(headNode);
            }

            var linkNode = HtmlAgilityPack.HtmlNode.CreateNode(@"<link href=""css/fonts.css"" rel=""stylesheet""/>");
            headNode.AppendChild(linkNode);
        }

        /// <summary>
        /// 스크립트 교체 (document.fonts.ready)
        /// </summary>
        private void ReplaceLoadEventListener(HtmlDocument doc)
        {
            var scripts = doc.DocumentNode.SelectNodes("//script");
            if (scripts == null)
                return;

            foreach (var script in scripts)
            {
                // The match is on this exact text, quotes and spacing included; the replacement
                // waits for document.fonts.ready before calling init, so init runs after the web
                // fonts have loaded.
                if (script.InnerHtml.Contains("window.addEventListener(\"load\", init, false);"))
                {
                    // document.fonts.ready를 href 생성 시점에 추가
                    script.InnerHtml = script.InnerHtml.Replace(
                        "window.addEventListener(\"load\", init, false);",
                        "window.addEventListener(\"load\", function() { document.fonts.ready.then(function() { init(); }); }, false);"
                    );
                }
            }
        }
    }
}
