/*
 * Copy and paste of a video clip, typed as AddClipContent, with the timing shared with other media
 * copies.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied video clip.
    /// </summary>
    public class CopyPasteVideo : CopyPasteMedia
    {
        public static new CopyPasteVideo ConvertFrom(AddClipContent content)
        {
            return ConvertFrom<CopyPasteVideo>(content);
        }

        public static AddClipContent ConvertTo(CopyPasteVideo copy)
        {
            // ConvertFrom copied the clip's own track, start and duration, and this paste uses
            // those values unless they were edited.
            return Paste<AddClipContent>(copy);
        }
    }
}
