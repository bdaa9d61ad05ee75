/*
 * Adapts the inherited track-filter segment operations to motions: two overrides give the material
 * type and clip filter name, and each public method passes its arguments unchanged to the matching
 * base segment method for add, delete or alter.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Motion
{
    /// <summary>
    /// Motions (dynamic effects) laid on a video track over a time span.
    /// </summary>
    public class MotionLogic : TrackFilterLogicBase
    {
        protected override MaterialType SegmentType => MaterialType.Motion;

        protected override string FilterType => ClipFilters.Motion;

        /// <summary>
        /// Returns the built filter content together with its command, so the caller keeps both.
        /// </summary>
        public Tuple<AddFilterContent, CommandModel> AddTrackMotion(MaterialModel material, string trackId, int beginTime, int duration) => AddSegment(material, trackId, beginTime, duration);

        public CommandModel AddTrackMotion(AddFilterContent filter) => AddSegment(filter);

        public CommandModel DeleteTrackMotion(string id, string trackId) => DeleteSegment(id, trackId);

        public CommandModel AlterTrackMotion(AddFilterContent filter, int beginTime, int endTime) => AlterSegment(filter, beginTime, endTime);
    }
}
