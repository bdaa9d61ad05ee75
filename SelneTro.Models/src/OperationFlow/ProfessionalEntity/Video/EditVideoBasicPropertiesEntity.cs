using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Video
{
    /// <summary>
    /// Edit of the basic properties of a video clip.
    /// </summary>
    public class EditVideoBasicPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public VideoBasicPropertiesModel DestProperties { get; set; }
        public VideoBasicPropertiesModel SrcProperties { get; set; }
    }
}
