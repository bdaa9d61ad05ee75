using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.keyFrame
{
    /// <summary>
    /// Edit of the custom animation key frames of a clip.
    /// </summary>
    public class EditCustomAnimationKeyFrameEntity
    {
        public AddClipContent ClipContent { get; set; }
        public ClipCustomAnimationKeyFramePropertyModel DestProperties { get; set; }
        public ClipCustomAnimationKeyFramePropertyModel SrcProperties { get; set; }
    }
}
