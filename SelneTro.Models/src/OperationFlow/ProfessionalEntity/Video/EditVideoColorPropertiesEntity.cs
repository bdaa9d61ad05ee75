using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Video;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Video
{
    /// <summary>
    /// Edit of the colour properties of a video clip.
    /// </summary>
    public class EditVideoColorPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public VideoColorPropertiesModel DestProperties { get; set; }
        public VideoColorPropertiesModel SrcProperties { get; set; }
    }
}
