/*
 * Pairs a clip identifier with the material model behind that clip.
 */
using SelneTro.Models;

namespace SelneTro.PropertyEditModulePT
{
    public class TextBubbleMessageEntity
    {
        public string ClipId { get; set; }
        public MaterialModel RawModel { get; set; }
    }
}
