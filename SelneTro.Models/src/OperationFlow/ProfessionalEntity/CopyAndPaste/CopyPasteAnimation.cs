/*
 * Converts between an animation clip and its clipboard copy using the generic helpers of
 * CopyPasteContent.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied animation (sticker) clip.
    /// </summary>
    public class CopyPasteAnimation : CopyPasteContent
    {
        public static CopyPasteAnimation ConvertFrom(AddClipContent content)
        {
            // Builds the copy with the generic ConvertFrom, typed as CopyPasteAnimation.
            return ConvertFrom<CopyPasteAnimation>(content);
        }

        public static AddClipContent ConvertTo(CopyPasteAnimation copy)
        {
            // Builds the clip to paste back from the copy as an AddClipContent.
            return Paste<AddClipContent>(copy);
        }
    }
}
