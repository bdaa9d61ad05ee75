using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Image
{
    /// <summary>
    /// Edit of the colour properties of an image clip.
    /// </summary>
    public class EditImageColorPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public ImageColorPropertiesModel DestProperties { get; set; }
        public ImageColorPropertiesModel SrcProperties { get; set; }
    }
}
