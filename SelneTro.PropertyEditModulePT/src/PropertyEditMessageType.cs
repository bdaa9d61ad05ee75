/*
 * The single constant's value equals its own name, "TextBubbleSelected".
 */
namespace SelneTro.PropertyEditModulePT
{
    public struct PropertyEditMessageType
    {
        public const string TextBubbleSelected = nameof(TextBubbleSelected);
    }
}
