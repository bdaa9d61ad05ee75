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
            return ClipProperties.ReadResize(clipContent);
        }

        /// <summary>
        /// The placement of an animation (sticker or animated text) clip, whose scale the engine
        /// takes from "width" / "height"; "scale.x" / "scale.y" stand in when those are missing.
        /// </summary>
        public static ResizeEditPropertiesModel GetAnimationProperty(AddClipContent clipContent)
        {
            var model = ClipProperties.ReadResize(clipContent);
            var property = clipContent.EffectIds?.LastOrDefault(f => f.Title == AttributeFilterTitle)?.Property;
            if (property != null)
            {
                model.Scale_X = Number(property, "width") ?? model.Scale_X;
                model.Scale_Y = Number(property, "height") ?? model.Scale_Y;
            }
            return model;
        }

        /// <summary>
        /// The value under <paramref name="key"/> as a number, or null when missing.
        /// </summary>
        private static double? Number(System.Collections.Generic.IDictionary<object, object> property, string key)
        {
            if (!property.TryGetValue(key, out var value) || value == null)
            {
                return null;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                ? number
                : (double?)null;
        }
        #endregion
    }
}
