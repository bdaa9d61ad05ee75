/*
 * Builds a snapshot of a video clip's basic properties from the clip: its placement, read from the
 * clip's last "attribute" filter, and its filters split by material type into effects, filters and
 * motions; unlike the image model it keeps no duration.
 */
using System.Collections.Generic;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.PropertyEditModel.Video
{
    /// <summary>
    /// Basic properties of a video clip: placement, effects, filters and motions.
    /// </summary>
    public class VideoBasicPropertiesModel : AbstractPropertiesModel
    {
        /// <summary>
        /// Scale 1 and opacity 1, with the other values at zero, when the clip has no "attribute"
        /// filter or that filter lacks a key.
        /// </summary>
        public ResizeEditPropertiesModel ResizeEditProperties { get; set; }
        /// <summary>
        /// Each list holds only the filters whose raw model has that type, so a filter without a
        /// raw model is in none of them; a clip without filters gives empty lists.
        /// </summary>
        public List<AddFilterContent> Effects { get; set; }
        public List<AddFilterContent> Filters { get; set; }
        public List<AddFilterContent> Motions { get; set; }
        public bool IsApplyAll { get; set; }

        /// <summary>
        /// A snapshot of the clip's current basic properties.
        /// </summary>
        public static VideoBasicPropertiesModel CreateVideoBasicPropertiesModel(AddClipContent clipContent, bool isApplyAll = false)
        {
            return new VideoBasicPropertiesModel
            {
                Id = clipContent.ID,
                ResizeEditProperties = ClipProperties.ReadResize(clipContent),
                Effects = ClipProperties.Filters(clipContent, MaterialType.Effect),
                Filters = ClipProperties.Filters(clipContent, MaterialType.Filter),
                Motions = ClipProperties.Filters(clipContent, MaterialType.Motion),
                IsApplyAll = isApplyAll
            };
        }
    }
}
