using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Edit of the audio properties of a clip.
    /// </summary>
    public class ClipAudioEditEntity
    {
        public AudioEditPropertiesModel ChangePropertiesModel { get; set; }
        public AddClipContent ClipContent { get; set; }
        public AudioEditPropertiesModel SrcPropertiesModel { get; set; }
    }
}
