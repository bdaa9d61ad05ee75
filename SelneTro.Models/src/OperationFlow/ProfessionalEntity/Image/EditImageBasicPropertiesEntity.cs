using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Image
{
    /// <summary>
    /// Edit of the basic properties of an image clip.
    /// </summary>
    public class EditImageBasicPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public ImageBasicPropertiesModel DestProperties { get; set; }
        public ImageBasicPropertiesModel SrcProperties { get; set; }
    }
}
