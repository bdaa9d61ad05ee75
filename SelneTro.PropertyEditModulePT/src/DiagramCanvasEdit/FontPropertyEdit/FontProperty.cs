/*
 * Names eight text-formatting attributes as byte-backed values, numbered from zero in declaration
 * order.
 */
using SelneTro.Translation.Extension;
using System.Windows;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    public enum FontProperty : byte
    {
        FontFamily,
        FontSize,
        FontLineSpacing,
        FontIsBold,
        FontIsItalic,
        FontAlignment,
        Foreground,
        Background
    }
}
