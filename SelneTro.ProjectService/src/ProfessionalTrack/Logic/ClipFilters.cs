using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic
{
    /// <summary>
    /// The filters a clip carries in EffectIds (filter, effect, motion, crop, transform, volume...), told apart by FilterType.
    /// </summary>
    public static class ClipFilters
    {
        #region Constants
        public const string Filter = "Filter";
        public const string Effect = "Effect";
        public const string Motion = "Motion";
        public static readonly string Crop = FilterType.Crop.ToString();
        public static readonly string ColorCorrection = FilterType.ColorCorrection.ToString();
        public const string Volume = "Volume";
        public const string ClipAnimation = "ClipAnimation";
        public const string FadeIn = "fadein";
        public const string FadeOut = "fadeout";
        public const string Gain = "gain";
        #endregion

        #region Methods
        public static List<AddFilterContent> Filters(ContentBase clip)
        {
            return clip.EffectIds ?? (clip.EffectIds = new List<AddFilterContent>());
        }

        public static AddFilterContent Get(ContentBase clip, string filterType)
        {
            return Filters(clip).FirstOrDefault(f => f.FilterType == filterType);
        }

        /// <summary>
        /// The filter of the type, created (and attached) when the clip has none.
        /// </summary>
        public static AddFilterContent GetOrAdd(ContentBase clip, string filterType)
        {
            var filter = Get(clip, filterType);
            if (filter == null)
            {
                filter = Create(clip, null, filterType);
                Filters(clip).Add(filter);
            }
            return filter;
        }

        public static AddFilterContent Create(ContentBase clip, MaterialModel material, string filterType)
        {
            return new AddFilterContent
            {
                ID = LogicBase.NewId(),
                ClipID = clip.ID,
                TrackID = clip.TrackID,
                // Property filters (volume, crop, transform...) get a material of their own, as every
                // filter of a clip is read through its RawModel.
                RawModel = material ?? new MaterialModel { ID = filterType, DisplayName = filterType, _Type = MaterialType.FilterEffect },
                Title = material?.DisplayName,
                FilterType = filterType,
                In = clip.In,
                Out = clip.Out,
                Property = new Dictionary<object, object>()
            };
        }

        /// <summary>
        /// Writes the place of a clip (flips, rotation, scale, offset) into its "attribute" filter
        /// under the engine's keys; animations and texts also take their scale as width/height.
        /// </summary>
        public static AddFilterContent SetPlacement(ContentBase clip, ResizeEditPropertiesModel model, bool sizeScale)
        {
            var filter = Filters(clip).LastOrDefault(f => f.Title == ClipProperties.AttributeFilterTitle) ?? GetOrAdd(clip, ClipProperties.AttributeFilterTitle);
            filter.Title = ClipProperties.AttributeFilterTitle;
            filter.Property = filter.Property ?? new Dictionary<object, object>();
            // A text edit without a frame (no ResizeModel) leaves the place as it is.
            if (model == null)
            {
                return filter;
            }
            filter.Property["avfilter.hflip"] = model.Flip_H ? "1" : "0";
            filter.Property["avfilter.vflip"] = model.Flip_V ? "1" : "0";
            filter.Property["transition.fix_rotate_x"] = Text(model.Rotate);
            filter.Property["scale.x"] = Text(model.Scale_X);
            filter.Property["scale.y"] = Text(model.Scale_Y);
            filter.Property["transform.x"] = Text(model.Transform_X);
            filter.Property["transform.y"] = Text(model.Transform_Y);
            if (sizeScale)
            {
                filter.Property["width"] = Text(model.Scale_X);
                filter.Property["height"] = Text(model.Scale_Y);
            }
            return filter;
        }

        /// <summary>
        /// Sets the crop of a clip (ratio mode kept in Tag) in the filter of the given type.
        /// </summary>
        public static AddFilterContent SetCrop(ContentBase clip, string filterType, string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo)
        {
            var crop = GetOrAdd(clip, filterType);
            crop.Property["left"] = left;
            crop.Property["top"] = top;
            crop.Property["right"] = right;
            crop.Property["bottom"] = bottom;
            crop.Property["cropmaxinfo"] = cropMaxInfo;
            crop.Tag = ratioMode;
            return crop;
        }

        /// <summary>
        /// Fade in/out and volume of a clip.
        /// </summary>
        public static AudioEditPropertiesModel GetAudio(ContentBase clip)
        {
            var volume = Get(clip, Volume);
            return new AudioEditPropertiesModel(ToInt(volume, FadeIn), ToInt(volume, FadeOut),
                volume != null && volume.Property.TryGetValue(Gain, out var gain) ? Convert.ToString(gain) : "1");
        }

        public static AddFilterContent SetAudio(ContentBase clip, int fadeIn, int fadeOut, string gain)
        {
            var volume = GetOrAdd(clip, Volume);
            volume.Property[FadeIn] = fadeIn.ToString();
            volume.Property[FadeOut] = fadeOut.ToString();
            volume.Property[Gain] = gain;
            return volume;
        }

        private static string Text(double value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static int ToInt(AddFilterContent filter, string key)
        {
            return filter != null && filter.Property != null && filter.Property.TryGetValue(key, out var value) && int.TryParse(Convert.ToString(value), out var result) ? result : 0;
        }
        #endregion
    }
}
