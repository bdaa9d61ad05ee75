/*
 * Copy and paste of a track effect, typed as AddFilterContent on both sides of the conversions
 * shared in CopyPasteContent.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied track effect.
    /// </summary>
    public class CopyPasteEffect : CopyPasteContent
    {
        public static CopyPasteEffect ConvertFrom(AddFilterContent content)
        {
            return ConvertFrom<CopyPasteEffect>(content);
        }

        public static AddFilterContent ConvertTo(CopyPasteEffect copy)
        {
            // Paste casts its deep copy to AddFilterContent, so Content must hold one or the cast
            // throws.
            return Paste<AddFilterContent>(copy);
        }
    }
}
