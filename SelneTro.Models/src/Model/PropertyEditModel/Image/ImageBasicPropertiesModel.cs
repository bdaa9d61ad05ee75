/*
 * Builds a snapshot of an image clip's basic properties from the clip itself: its placement, read
 * by ClipProperties.ReadResize from the clip's last "attribute" filter, its duration, and its
 * filters split by material type into effects, filters and motions.
 */
using System.Collections.Generic;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.PropertyEditModel.Image
{
    /// <summary>
    /// Basic properties of a image clip: placement, effects, filters and motions.
    /// </summary>
    public class ImageBasicPropertiesModel : AbstractPropertiesModel
    {
        /// <summary>
        /// Scale 1 and opacity 1, with position, rotation and flips at zero, when the clip has no
        /// "attribute" filter or that filter lacks a key.
        /// </summary>
        public ResizeEditPropertiesModel ResizeEditProperties { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// Each of the three lists holds only the filters whose raw model has that type, so a
        /// filter without a raw model is in none of them. A clip without filters gives empty lists,
        /// not null.
        /// </summary>
        public List<AddFilterContent> Effects { get; set; }
        public List<AddFilterContent> Filters { get; set; }
        public List<AddFilterContent> Motions { get; set; }
        public bool IsApplyAll { get; set; }

        /// <summary>
        /// A snapshot of the clip's current basic properties.
        /// </summary>
        public static ImageBasicPropertiesModel CreateImageBasicPropertiesModel(AddClipContent clipContent, bool isApplyAll = false)
        {
            return new ImageBasicPropertiesModel
            {
                Id = clipContent.ID,
                ResizeEditProperties = ClipProperties.ReadResize(clipContent),
                Duration = clipContent.Duration,
                Effects = ClipProperties.Filters(clipContent, MaterialType.Effect),
                Filters = ClipProperties.Filters(clipContent, MaterialType.Filter),
                Motions = ClipProperties.Filters(clipContent, MaterialType.Motion),
                IsApplyAll = isApplyAll
            };
        }
    }
}
