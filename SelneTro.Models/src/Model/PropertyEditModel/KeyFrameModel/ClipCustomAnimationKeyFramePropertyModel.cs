using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;

namespace SelneTro.Models.Model.PropertyEditModel.KeyFrameModel
{
    /// <summary>
    /// The custom animation key frames of a clip, as edited in the property panel.
    /// </summary>
    public class ClipCustomAnimationKeyFramePropertyModel : AbstractPropertiesModel
    {
        public List<CustomAnimationKeyFrameEntity> CustomAnimationKeyFrameEntities { get; set; } = new List<CustomAnimationKeyFrameEntity>();

        /// <summary>
        /// A snapshot of the custom animation key frames of a clip.
        /// </summary>
        public static ClipCustomAnimationKeyFramePropertyModel CreateClipCustomAnimationKeyFramePropertyModel(AddClipContent clipContent)
        {
            return new ClipCustomAnimationKeyFramePropertyModel
            {
                Id = clipContent.ID,
                CustomAnimationKeyFrameEntities = (clipContent.KeyFrameBaseEntities ?? new List<KeyFrameBaseEntity>())
                    .OfType<CustomAnimationKeyFrameEntity>().ToList()
            };
        }
    }
}
