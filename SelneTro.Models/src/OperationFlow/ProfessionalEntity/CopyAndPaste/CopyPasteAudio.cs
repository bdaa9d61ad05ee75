/*
 * Converts between an audio clip and its clipboard copy using the generic helpers of
 * CopyPasteContent.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied audio clip.
    /// </summary>
    public class CopyPasteAudio : CopyPasteContent
    {
        public static CopyPasteAudio ConvertFrom(AddClipContent content)
        {
            // Builds the copy with the generic ConvertFrom, typed as CopyPasteAudio.
            return ConvertFrom<CopyPasteAudio>(content);
        }

        public static AddClipContent ConvertTo(CopyPasteAudio copy)
        {
            // Builds the clip to paste back from the copy as an AddClipContent.
            return Paste<AddClipContent>(copy);
        }
    }
}
