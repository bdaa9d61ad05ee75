/*
 * Extension methods for a WPF Paragraph that locate the inline with the largest FontSize.
 * GetFontSizeMax reports that inline's family and size, and also joins the text of every Run in
 * order. GetRunByFontSizeMax looks only at Run inlines and returns the largest one.
 */
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    internal static class ParagraphExtension
    {
        public static void GetFontSizeMax(this Paragraph graph, out FontFamily family, out double fontsize,out string text)
        {
            // The paragraph's own family and size are returned only when no inline has a FontSize
            // above 0, for example when Inlines is empty.
            family = graph.FontFamily;
            fontsize = graph.FontSize;
            text = string.Empty;
            StringBuilder stringBuilder = new StringBuilder();
            double sizemax = 0;
            foreach (Inline inline in graph.Inlines)
            {
                // The strict comparison keeps the first inline on ties: sizes 12, 16, 16 select
                // the second inline. Non-Run inlines take part in the size comparison but add no
                // text.
                if (sizemax < inline.FontSize)
                {
                    family = inline.FontFamily;
                    sizemax = inline.FontSize;
                    fontsize = sizemax;
                }
                if (inline is Run run)
                {
                    stringBuilder.Append(run.Text);
                }
            }
            text = stringBuilder.ToString();
        }

        public static Run GetRunByFontSizeMax(this Paragraph graph)
        {
            Run run = null;
            // Only Run inlines are considered; other inline types are skipped. The method returns
            // null for a paragraph with no Run inlines.
            foreach(Run inline in graph.Inlines.OfType<Run>())
            {
                if(run == null)
                {
                    run = inline;
                }
                else if(inline.FontSize > run.FontSize)
                {
                    run = inline;
                }
            }
            return run;
        }
    }
}
