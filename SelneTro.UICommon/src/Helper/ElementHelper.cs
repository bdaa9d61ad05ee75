using System;
using System.Globalization;
using System.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.UICommon.Helper
{
    /// <summary>
    /// Reads a clip's placement (scale, offset, rotation, flips, opacity) from its "attribute" filter.
    /// </summary>
    public static class ElementHelper
    {
        #region Fields
        private const string AttributeFilterTitle = "attribute";
        #endregion

        #region Methods
        /// <summary>
        /// The placement of a media clip; its scale is kept under "scale.x" / "scale.y".
        /// A clip without the filter is shown untransformed: scale 1, opacity 1.
        /// </summary>
        public static ResizeEditPropertiesModel GetProperty(AddClipContent clipContent)
        {
            return Read(clipContent, "scale.x", "scale.y");
        }

        /// <summary>
        /// The placement of an animation (sticker or animated text) clip, whose scale the engine
        /// takes from "width" / "height"; "scale.x" / "scale.y" stand in when those are missing.
        /// </summary>
        public static ResizeEditPropertiesModel GetAnimationProperty(AddClipContent clipContent)
        {
            return Read(clipContent, "width", "height");
        }

        private static ResizeEditPropertiesModel Read(AddClipContent clipContent, string scaleXKey, string scaleYKey)
        {
            var property = clipContent?.EffectIds?.LastOrDefault(f => f.Title == AttributeFilterTitle)?.Property;
            var model = new ResizeEditPropertiesModel { Id = clipContent?.ID, Scale_X = 1, Scale_Y = 1, Alpha = 1 };
            if (property == null)
            {
                return model;
            }
            model.Scale_X = Number(property, scaleXKey) ?? Number(property, "scale.x") ?? 1;
            model.Scale_Y = Number(property, scaleYKey) ?? Number(property, "scale.y") ?? 1;
            model.Transform_X = Number(property, "transform.x") ?? 0;
            model.Transform_Y = Number(property, "transform.y") ?? 0;
            model.Rotate = (int)(Number(property, "transition.fix_rotate_x") ?? 0);
            model.Alpha = Number(property, "alpha") ?? 1;
            model.Flip_H = Number(property, "avfilter.hflip") == 1;
            model.Flip_V = Number(property, "avfilter.vflip") == 1;
            return model;
        }

        /// <summary>
        /// The value under <paramref name="key"/> as a number ("1"/"0", numbers, True/False), or null when missing.
        /// </summary>
        private static double? Number(System.Collections.Generic.IDictionary<object, object> property, string key)
        {
            if (!property.TryGetValue(key, out var value) || value == null)
            {
                return null;
            }
            if (value is bool flag)
            {
                return flag ? 1 : 0;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                ? number
                : (double?)null;
        }
        #endregion
    }
}
