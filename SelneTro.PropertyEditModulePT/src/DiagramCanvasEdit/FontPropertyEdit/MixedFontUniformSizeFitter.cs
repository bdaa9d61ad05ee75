/*
 * Finds the largest single font size at which text made of segments with different font families,
 * styles and weights still fits a width and height box. CalculateOptimalUniformSize joins the
 * non-empty segment texts into one string and records each segment's start and length. It then
 * binary-searches sizes between 0.1 and 100. Each candidate size is measured by MeasureTextSize,
 * which builds a WPF FormattedText that wraps at the maximum width and applies each segment's font
 * to its own range. The last size that fitted is returned, along with its measured size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    /// <summary>
    /// 多字体混排文本的统一字体大小拟合器
    /// </summary>
    internal class MixedFontUniformSizeFitter
    {
        /// <summary>
        /// 计算混合文本片段的适配统一字体大小
        /// </summary>
        /// <param name="segments">多字体文本片段列表</param>
        /// <param name="maxWidth">最大允许宽度</param>
        /// <param name="maxHeight">最大允许高度</param>
        /// <param name="dpiSource">DPI值</param>
        /// <param name="precision">精度</param>
        public double CalculateOptimalUniformSize(List<FontVariedTextSegment> segments, double maxWidth, double maxHeight, double dpiSource, double precision, out Size actualSize)
        {
            // If there are no segments, or every segment is empty, actualSize stays 0x0 and 0 is
            // returned.
            actualSize = new Size(0, 0);
            if (segments == null || segments.Count == 0)
            {
                return 0;
            }

            // 将多字体片段拼接成单一字符串
            StringBuilder fullTextBuilder = new StringBuilder();
            List<Tuple<int, int, FontVariedTextSegment>> segmentRanges = new List<Tuple<int, int, FontVariedTextSegment>>();

            foreach (FontVariedTextSegment segment in segments)
            {
                // Segments with null or empty text get no range. The fullText check below ensures
                // at least one range exists, which MeasureTextSize needs because it reads
                // segmentRanges[0].
                if (string.IsNullOrEmpty(segment.Text))
                    continue;

                int start = fullTextBuilder.Length;
                fullTextBuilder.Append(segment.Text);
                // Ranges are contiguous and cover the whole string. For example, "ab" followed by
                // "cde" gives the ranges (0,2) and (2,3).
                int length = fullTextBuilder.Length - start;

                segmentRanges.Add(Tuple.Create(start, length, segment));
            }
            string fullText = fullTextBuilder.ToString();
            if (string.IsNullOrEmpty(fullText))
            {
                return 0;
            }
            // This value is passed straight to FormattedText as its pixels-per-DIP scale, where
            // 1.0 corresponds to 96 DPI.
            double pixelsPerDip = dpiSource;

            // 二分搜索最优统一字号
            double left = 0.1; // 最小字体大小
            double right = 100; // 最大字体大小
            // Each pass halves the interval. With a precision of 0.1, about 10 passes run (99.9 /
            // 2^10 ≈ 0.098). precision must be greater than zero for the loop to end.
            while ((right - left) > precision)
            {
                double mid = (left + right) / 2;
                Size textSize = MeasureTextSize(fullText, segmentRanges, mid, maxWidth, pixelsPerDip);

                // The small tolerance lets a measurement that equals the limit, apart from
                // rounding, count as fitting.
                if (textSize.Width <= maxWidth + 0.000001
                    && textSize.Height <= maxHeight + 0.000001)
                {
                    // left only moves to sizes that fitted. If no tested size fits, left stays at
                    // 0.1 and is returned, and actualSize may then exceed the bounds.
                    left = mid; // 可以尝试更大的字体
                }
                else
                {
                    right = mid; // 需要更小的字体
                }
            }
            // Measures again at left, because the final pass in the loop may have measured a
            // rejected mid.
            actualSize = MeasureTextSize(fullText, segmentRanges, left, maxWidth, pixelsPerDip);
            return left;
        }

        /// <summary>
        /// 测量混合字体文本的尺寸
        /// </summary>
        private Size MeasureTextSize(string fullText, List<Tuple<int, int, FontVariedTextSegment>> segmentRanges,
            double uniformSize, double maxWidth, double pixelsPerDip)
        {
            // 创建基础Typeface（使用第一个片段的字体族作为默认）
            FontVariedTextSegment firstSegment = segmentRanges[0].Item3;
            // The first segment's typeface only sets the defaults. Every character is covered by a
            // range below, so each one gets its own segment's font. Stretch stays Normal for all
            // text.
            var baseTypeface = new Typeface(
                firstSegment.FontFamily,
                firstSegment.FontStyle,
                firstSegment.FontWeight,
                FontStretches.Normal);

            // 创建FormattedText对象
            FormattedText formattedText = new FormattedText(
                fullText,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                baseTypeface,
                uniformSize, // 统一字号
                Brushes.Black,
                pixelsPerDip);

            // 为每个文本片段应用精确的格式设置
            foreach (Tuple<int, int, FontVariedTextSegment> range in segmentRanges)
            {
                int start = range.Item1;
                int length = range.Item2;
                FontVariedTextSegment segment = range.Item3;

                // Only family, style and weight vary per range. Every character keeps uniformSize,
                // which is what makes the size uniform.
                formattedText.SetFontFamily(segment.FontFamily, start, length);
                formattedText.SetFontStyle(segment.FontStyle, start, length);
                formattedText.SetFontWeight(segment.FontWeight, start, length);
            }

            // 设置最大宽度约束
            formattedText.MaxTextWidth = maxWidth;

            // 返回实际测量尺寸
            return new Size(formattedText.Width, formattedText.Height);
        }
    }
}
