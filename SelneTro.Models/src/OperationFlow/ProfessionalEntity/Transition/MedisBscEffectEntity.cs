using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Edit of the colour properties of a media clip.
    /// </summary>
    public class MedisBscEffectEntity
    {
        public MedisBasicEditPropertiesModel ChangePropertiesModel { get; set; }
        public AddClipContent ClipContent { get; set; }
        public MedisBasicEditPropertiesModel SrcPropertiesModel { get; set; }
    }
}
