using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Text
{
    /// <summary>
    /// Text clips (titles, bubble texts, text templates) on the attach tracks.
    /// </summary>
    public class TextLogic : AttachClipLogicBase
    {
        protected override MaterialType SegmentType => MaterialType.Text;

        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, MaterialModel bubbleMaterial, int beginTime, int duration, string trackId, List<AddFilterContent> effects)
        {
            var clip = CreateClip(material, beginTime, duration, trackId);
            clip.BubbleMaterial = bubbleMaterial;
            if (effects != null)
            {
                clip.EffectIds.AddRange(effects);
            }
            return Tuple.Create(clip, AddClip(clip));
        }

        /// <summary>
        /// Sets (or with null removes) the bubble of a text and its frame on the canvas.
        /// </summary>
        public void EditBubbleTextBackground(AddClipContent clip, MaterialModel bubbleMaterial, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            clip.BubbleMaterial = bubbleMaterial;
            EditLocationScale(clip, src, dest);
        }

        public CommandModel EditTemplateTextBackground(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            return EditLocationScale(clip, src, dest);
        }
    }
}
