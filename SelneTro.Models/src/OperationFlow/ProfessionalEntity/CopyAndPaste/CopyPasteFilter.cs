/*
 * Copy and paste of a track filter, which is stored as an AddFilterContent just like effects and
 * motions.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied track filter.
    /// </summary>
    public class CopyPasteFilter : CopyPasteContent
    {
        public static CopyPasteFilter ConvertFrom(AddFilterContent content)
        {
            return ConvertFrom<CopyPasteFilter>(content);
        }

        public static AddFilterContent ConvertTo(CopyPasteFilter copy)
        {
            // Each paste gets a fresh id, so one copy pasted twice gives two separate filters.
            return Paste<AddFilterContent>(copy);
        }
    }
}
