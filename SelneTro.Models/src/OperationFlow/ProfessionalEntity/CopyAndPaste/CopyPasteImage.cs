/*
 * Copy and paste of an image clip, typed as AddClipContent, with the timing shared with other
 * media copies.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied image clip.
    /// </summary>
    public class CopyPasteImage : CopyPasteMedia
    {
        public static new CopyPasteImage ConvertFrom(AddClipContent content)
        {
            return ConvertFrom<CopyPasteImage>(content);
        }

        public static AddClipContent ConvertTo(CopyPasteImage copy)
        {
            // The clip ends at PasteBeginTime + Duration - 1, so begin 100 with duration 50 ends
            // at frame 149.
            return Paste<AddClipContent>(copy);
        }
    }
}
