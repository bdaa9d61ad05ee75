/*
 * Copy and paste of a text clip, typed as AddClipContent; it derives straight from
 * CopyPasteContent, not from CopyPasteMedia.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied text clip.
    /// </summary>
    public class CopyPasteText : CopyPasteContent
    {
        public static CopyPasteText ConvertFrom(AddClipContent content)
        {
            return ConvertFrom<CopyPasteText>(content);
        }

        public static AddClipContent ConvertTo(CopyPasteText copy)
        {
            // Content is deep-copied again here, so later pastes from the same copy stay
            // independent.
            return Paste<AddClipContent>(copy);
        }
    }
}
