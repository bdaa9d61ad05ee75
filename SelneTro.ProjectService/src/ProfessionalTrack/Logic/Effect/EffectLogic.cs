using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Effect
{
    /// <summary>
    /// Effects laid on a video track over a time span.
    /// </summary>
    public class EffectLogic : TrackFilterLogicBase
    {
        #region Constants
        /// <summary>
        /// Length in frames of an effect whose material has no length of its own (3 s at 25 fps).
        /// </summary>
        private const int DefaultEffectFrames = 75;
        #endregion

        protected override MaterialType SegmentType => MaterialType.TrackEffect;

        protected override string FilterType => ClipFilters.Effect;

        /// <summary>
        /// Default length of an added effect: the material's own length, else 3 s; never below the minimum.
        /// </summary>
        public int CalcTrackEffectDefaultDuration(MaterialModel material)
        {
            int length = material != null && material.FpsLength > 0 ? material.FpsLength : DefaultEffectFrames;
            return Math.Max(length, TimeConverter.GetMinFPS());
        }

        public Tuple<AddFilterContent, CommandModel> AddTrackEffect(MaterialModel material, string trackId, int beginTime, int duration) => AddSegment(material, trackId, beginTime, duration);

        public CommandModel AddTrackEffect(AddFilterContent filter) => AddSegment(filter);

        public CommandModel DeleteTrackEffect(string id, string trackId) => DeleteSegment(id, trackId);

        public CommandModel AlterTrackEffect(AddFilterContent filter, int beginTime, int endTime) => AlterSegment(filter, beginTime, endTime);
    }
}
