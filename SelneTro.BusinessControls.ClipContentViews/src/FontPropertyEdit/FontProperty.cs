/*
 * Names the editable text properties, from font family to background colour.
 */
namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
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
