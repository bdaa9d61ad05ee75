/*
 * Extension methods that find a character position in a FlowDocument by paragraph index and
 * character count, and insert text there, turning each line break in the text into a paragraph
 * break.
 */
using System;
using System.Linq;
using System.Windows.Documents;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    static class TextPointerExtensions
    {
        /// <summary>
        /// Returns null for a null document or a negative index or offset, and the document start
        /// when there are no paragraphs; a paragraph index past the last one throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static TextPointer GetTextPointerAtChartOffset(this FlowDocument flowDocument, int lineIndex, int chartOffset)
        {
            if (flowDocument == null || chartOffset < 0 || lineIndex < 0)
            {
                return null;
            }
            var index = chartOffset;
            var paraList = flowDocument.Blocks.OfType<Paragraph>().ToList();
            if (paraList != null && paraList.Count > 0)
            {
                if (lineIndex > paraList.Count - 1)
                {
                    throw new ArgumentOutOfRangeException("lineIndex");
                }
                var current = paraList[lineIndex].ContentStart;

                // The walk moves one symbol at a time but counts only text symbols, so element
                // starts and ends are passed without using up the offset: offset 2 in a paragraph
                // "ab" stops right after b. If GetPositionAtOffset returns null, the walk stops
                // and null is returned.
                while (index > 0 && current != null)
                {
                    if (current.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                    {
                        index--;
                    }
                    current = current.GetPositionAtOffset(1, LogicalDirection.Forward);
                }

                return current;
            }
            else
            {
                return flowDocument.ContentStart;
            }
        }

        /// <summary>
        /// Returns false only when no position is found; a null or empty value returns true without
        /// inserting anything.
        /// </summary>
        public static bool AddText(this FlowDocument flowDocument, int startLineIndex, int caretPointAtLine, string value)
        {
            bool result = false;
            var current = flowDocument.GetTextPointerAtChartOffset(startLineIndex, caretPointAtLine);
            if (current != null)
            {
                if (value == Environment.NewLine)
                {
                    current.InsertParagraphBreak();
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    var lines = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    if (lines.Length == 1)
                    {
                        current.InsertTextInRun(value);
                    }
                    else
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            AddText(flowDocument, startLineIndex + i, caretPointAtLine, lines[i]);
                            if (i < lines.Length - 1)
                            {
                                caretPointAtLine = caretPointAtLine + lines[i].Length;
                                AddText(flowDocument, startLineIndex + i, caretPointAtLine, Environment.NewLine);
                                caretPointAtLine = 0;
                            }
                        }
                    }
                }
                result = true;
            }
            return result;
        }
    }
}
