/*
 * Copy and paste of a track motion, which is stored as an AddFilterContent like filters and
 * effects.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied track motion.
    /// </summary>
    public class CopyPasteMotion : CopyPasteContent
    {
        public static CopyPasteMotion ConvertFrom(AddFilterContent content)
        {
            return ConvertFrom<CopyPasteMotion>(content);
        }

        public static AddFilterContent ConvertTo(CopyPasteMotion copy)
        {
            // The pasted motion lands on PasteTrackId at PasteBeginTime, which keep the source
            // values unless changed first.
            return Paste<AddFilterContent>(copy);
        }
    }
}
