using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Filter
{
    /// <summary>
    /// Filters laid on a video track over a time span.
    /// </summary>
    public class FilterLogic : TrackFilterLogicBase
    {
        protected override MaterialType SegmentType => MaterialType.Filter;

        protected override string FilterType => ClipFilters.Filter;

        public Tuple<AddFilterContent, CommandModel> AddTrackFilter(MaterialModel material, string trackId, int beginTime, int duration) => AddSegment(material, trackId, beginTime, duration);

        /// <summary>
        /// Puts a kept filter back (redo/undo).
        /// </summary>
        public CommandModel AddTrackEffect(AddFilterContent filter) => AddSegment(filter);

        public CommandModel DeleteTrackFilter(string id, string trackId) => DeleteSegment(id, trackId);

        public CommandModel AlterTrackFilter(AddFilterContent filter, int beginTime, int endTime) => AlterSegment(filter, beginTime, endTime);
    }
}
