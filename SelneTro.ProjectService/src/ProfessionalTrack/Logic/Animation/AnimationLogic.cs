/*
 * Adds animation clips to attach tracks, either fresh from a material or as a copy of an existing
 * clip. Both overloads return the new clip together with the engine command produced by AddClip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Animation
{
    /// <summary>
    /// Animation (sticker/element) clips on the attach tracks.
    /// </summary>
    public class AnimationLogic : AttachClipLogicBase
    {
        protected override MaterialType SegmentType => MaterialType.Animation;

        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, int beginTime, int duration, string trackId)
        {
            var clip = CreateClip(material, beginTime, duration, trackId);
            return Tuple.Create(clip, AddClip(clip));
        }

        /// <summary>
        /// A copy of a clip (same material, properties and filters) at a time and track.
        /// </summary>
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(AddClipContent source, int beginTime, int duration, string trackId)
        {
            // The copy is built from the source's material. It then takes over the source's
            // resource text and attribute info, keeping the new empty attributes when the source
            // has none.
            var clip = CreateClip(source.RawModel, beginTime, duration, trackId);
            clip.Resource = source.Resource;
            clip.AttributeInfo = source.AttributeInfo ?? clip.AttributeInfo;
            foreach (var filter in ClipFilters.Filters(source))
            {
                var copy = ClipFilters.Create(clip, filter.RawModel, filter.FilterType);
                // Each source filter becomes a new filter on the copy. Its property dictionary is
                // copied into a new dictionary, so adding or removing keys on one clip does not
                // affect the other, though the values themselves are shared.
                copy.Property = filter.Property == null ? copy.Property : new System.Collections.Generic.Dictionary<object, object>(filter.Property);
                clip.EffectIds.Add(copy);
            }
            return Tuple.Create(clip, AddClip(clip));
        }
    }
}
