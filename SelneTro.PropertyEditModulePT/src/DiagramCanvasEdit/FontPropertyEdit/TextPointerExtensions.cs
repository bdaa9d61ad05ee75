/*
 * Extension methods for a WPF FlowDocument that turn a paragraph index and character count into a
 * TextPointer and insert text at that point, splitting multi-line input into pieces and paragraph
 * breaks.
 */
using System;
using System.Windows.Documents;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    public static class TextPointerExtensions
    {
        /// <summary>
        /// Steps forward one symbol at a time from the paragraph start, counting only steps whose
        /// next symbol is text, so element boundaries cost nothing. For one run "ab" and offset 2,
        /// the run start is crossed uncounted, then a and b are counted.
        /// </summary>
        public static TextPointer GetTextPointerAtChartOffset(this FlowDocument flowDocument, int lineIndex, int chartOffset)
        {
            // A null document or negative argument yields null. A document without paragraphs
            // yields its ContentStart, and a line past the last paragraph throws.
            if (flowDocument == null || chartOffset < 0 || lineIndex < 0) { return null; }
            int remarkChartOffset = chartOffset;
            var paragraphs=flowDocument.GetParagraphs();
            if (paragraphs != null&&paragraphs.Count>0)
            {
                if(lineIndex>paragraphs.Count-1)
                {
                    throw new ArgumentOutOfRangeException("lineIndex");
                }
                TextPointer currentTextPointer = paragraphs[lineIndex].ContentStart;
                while (remarkChartOffset > 0 && currentTextPointer != null)
                {
                    if (currentTextPointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                    {
                        remarkChartOffset--;
                    }
                    currentTextPointer = currentTextPointer.GetPositionAtOffset(1, LogicalDirection.Forward);
                }
                return currentTextPointer;
            }
            return flowDocument.ContentStart;
        }

        /// <summary>
        /// 插入新文本
        /// </summary>
        /// <param name="flowDocument"></param>
        /// <param name="startLineIndex"></param>
        /// <param name="caretPointAtLine">Text starts from the character of </param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool AddText(this FlowDocument flowDocument, int startLineIndex, int caretPointAtLine, string value)
        {
            // False only when no pointer is found; empty input inserts nothing yet returns true.
            bool rtn = false;
            TextPointer currentTextPointer = flowDocument.GetTextPointerAtChartOffset(startLineIndex, caretPointAtLine);
            if (currentTextPointer != null)
            {
                if (value == Environment.NewLine)
                {
                    currentTextPointer.InsertParagraphBreak();
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    string[] newValues = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                    if (newValues.Length == 1)
                    {
                        currentTextPointer.InsertTextInRun(value);
                    }
                    else
                    {
                        for (int index = 0; index < newValues.Length; index++)
                        {
                            AddText(flowDocument, startLineIndex + index, caretPointAtLine, newValues[index]);
                            if (index < newValues.Length - 1)
                            {
                                caretPointAtLine += newValues[index].Length;
                                AddText(flowDocument, startLineIndex + index, caretPointAtLine, Environment.NewLine);
                                caretPointAtLine = 0;
                            }
                        }
                    }
                }
                rtn = true;
            }
            return rtn;
        }
    }

}
