using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Edit of the placement of a media clip.
    /// </summary>
    public class MedisLocationScaleEntity
    {
        public ResizeEditPropertiesModel ChangePropertiesModel { get; set; }
        public AddClipContent ClipContent { get; set; }
        public ResizeEditPropertiesModel SrcPropertiesModel { get; set; }
    }
}
