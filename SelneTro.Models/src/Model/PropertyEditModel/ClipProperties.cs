using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Reads the current properties of a clip for the property models.
    /// </summary>
    public static class ClipProperties
    {
        /// <summary>
        /// Title of the filter that holds a clip's place on the canvas (the project upgrade, the
        /// players and the property panel keep and read it under this title).
        /// </summary>
        public const string AttributeFilterTitle = "attribute";

        /// <summary>
        /// The placement kept in the clip's "attribute" filter; scale 1 and opacity 1 without it.
        /// </summary>
        public static ResizeEditPropertiesModel ReadResize(AddClipContent clip)
        {
            var model = new ResizeEditPropertiesModel { Id = clip.ID, Scale_X = 1, Scale_Y = 1, Alpha = 1 };
            var property = clip.EffectIds?.LastOrDefault(t => t.Title == AttributeFilterTitle)?.Property;
            if (property == null)
            {
                return model;
            }
            model.Scale_X = Number(property, "scale.x") ?? 1;
            model.Scale_Y = Number(property, "scale.y") ?? 1;
            model.Transform_X = Number(property, "transform.x") ?? 0;
            model.Transform_Y = Number(property, "transform.y") ?? 0;
            model.Rotate = Number(property, "transition.fix_rotate_x") ?? 0;
            model.Alpha = Number(property, "alpha") ?? 1;
            model.Flip_H = Number(property, "avfilter.hflip") == 1;
            model.Flip_V = Number(property, "avfilter.vflip") == 1;
            return model;
        }

        /// <summary>
        /// The clip's filters whose material is of the given kind.
        /// </summary>
        public static List<AddFilterContent> Filters(AddClipContent clip, MaterialType type)
        {
            return (clip.EffectIds ?? new List<AddFilterContent>())
                .Where(t => t.RawModel != null && t.RawModel._Type == type).ToList();
        }

        private static double? Number(Dictionary<object, object> property, string key)
        {
            if (!property.TryGetValue(key, out object value) || value == null)
            {
                return null;
            }
            if (value is bool flag)
            {
                return flag ? 1 : 0;
            }
            var text = value.ToString();
            if (bool.TryParse(text, out bool parsedFlag))
            {
                return parsedFlag ? 1 : 0;
            }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : (double?)null;
        }
    }
}
