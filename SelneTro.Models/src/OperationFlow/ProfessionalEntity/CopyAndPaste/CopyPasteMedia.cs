using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// A copied media clip (video, image, or a caption of the main track).
    /// </summary>
    public class CopyPasteMedia : CopyPasteContent
    {
        public static AddClipContent ConvertTo(CopyPasteMedia copy)
        {
            return Paste<AddClipContent>(copy);
        }
    }
}
