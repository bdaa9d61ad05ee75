/*
 * Two abstract bases over LogicBase turn segment changes into engine commands. One handles clips
 * on attach tracks; the other handles filters laid on video tracks as segments. Each change first
 * calls the LogicBase helpers (Insert, Remove, SetTime, Reindex) on the object, then builds the
 * command from the edited object. Begin and end times are inclusive frames, so a segment of length
 * d starting at b ends at b + d - 1. Out is kept at the last frame of that span, d - 1.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.PropertyEffects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic
{
    /// <summary>
    /// Clips of the attach tracks (text, animation/sticker): add, delete, move, trim, canvas position.
    /// </summary>
    public abstract class AttachClipLogicBase : LogicBase
    {
        /// <summary>
        /// Segment type the clips are kept under.
        /// </summary>
        protected abstract MaterialType SegmentType { get; }

        public AddClipContent FindClip(string id, string trackId) => Find<AddClipContent>(id, trackId);

        public CommandModel AddClip(AddClipContent clip)
        {
            // The clip is inserted under the subclass's segment type before the command is built
            // from it.
            Insert(clip, SegmentType);
            return Cmd(EngineAction.AddClip, clip);
        }

        public CommandModel DeleteClip(AddClipContent clip)
        {
            Remove(clip);
            return Cmd(EngineAction.DeleteClip, clip);
        }

        protected AddClipContent CreateClip(MaterialModel material, int beginTime, int duration, string trackId)
        {
            // For example, beginTime 100 and duration 50 give In 0, Out 49 and an end of 149. The
            // resource prefers SourceFileAddress over MaterialPath, and a null material leaves
            // both title and resource null.
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = trackId,
                RawModel = material,
                Title = material?.DisplayName,
                Resource = material?.SourceFileAddress ?? material?.MaterialPath,
                In = "0",
                Out = (duration - 1).ToString(),
                EffectIds = new List<AddFilterContent>(),
                AttributeInfo = new EffectAttributeModel(),
            };
            SetTime(clip, beginTime, beginTime + duration - 1);
            return clip;
        }

        /// <summary>
        /// Changes begin/end of a clip.
        /// </summary>
        public CommandModel AlterClip(AddClipContent clip, int beginTime, int endTime)
        {
            // Out is recomputed only after SetTime, so it reflects the new span rather than the
            // old one.
            SetTime(clip, beginTime, endTime);
            clip.Out = (Duration(clip) - 1).ToString();
            // Only the clip's own track is reindexed. If that track is not found, the command is
            // still built and returned.
            var track = FindTrack(clip.TrackID);
            if (track != null)
            {
                Reindex(track);
            }
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Sends the clip again after its properties changed.
        /// </summary>
        public CommandModel AlterClip(AddClipContent clip) => Cmd(EngineAction.UpdateClip, clip);

        public CommandModel Move(AddClipContent clip, int index, int beginTime, int endTime)
        {
            // The index is set first, so the Reindex inside AlterClip sees the new position.
            clip.Index = index;
            return AlterClip(clip, beginTime, endTime);
        }

        public CommandModel TrimClip(AddClipContent clip, int trimLeft, int trimRight)
        {
            // Both trims are added to the current ends. For example, trimLeft 5 and trimRight -3
            // on a clip spanning 100..199 give 105..196.
            return AlterClip(clip, clip.BeginTime + trimLeft, clip.EndTime + trimRight);
        }

        public CommandModel EditLocationScale(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetPlacement(clip, dest, true));
        }
    }

    /// <summary>
    /// Filters, effects and motions laid on a video track as segments of their own.
    /// </summary>
    public abstract class TrackFilterLogicBase : LogicBase
    {
        protected abstract MaterialType SegmentType { get; }

        protected abstract string FilterType { get; }

        public AddFilterContent FindClip(string id, string trackId) => Find<AddFilterContent>(id, trackId);

        protected Tuple<AddFilterContent, CommandModel> AddSegment(MaterialModel material, string trackId, int beginTime, int duration)
        {
            // Follows the same scheme as attach clips: In 0, Out duration - 1, and end equal to
            // begin + duration - 1. FilterType comes from the subclass, and the property
            // dictionary starts empty.
            var filter = new AddFilterContent
            {
                ID = NewId(),
                TrackID = trackId,
                RawModel = material,
                Title = material?.DisplayName,
                FilterType = FilterType,
                In = "0",
                Out = (duration - 1).ToString(),
                Property = new Dictionary<object, object>(),
            };
            SetTime(filter, beginTime, beginTime + duration - 1);
            return Tuple.Create(filter, AddSegment(filter));
        }

        protected CommandModel AddSegment(AddFilterContent filter)
        {
            Insert(filter, SegmentType);
            return Cmd(EngineAction.AddFilter, filter);
        }

        protected CommandModel DeleteSegment(string id, string trackId)
        {
            var filter = FindClip(id, trackId);
            if (filter == null)
            {
                // An unknown id yields an empty command instead of null, and nothing is removed.
                return new CommandModel();
            }
            Remove(filter);
            return Cmd(EngineAction.DeleteFilter, filter);
        }

        protected CommandModel AlterSegment(AddFilterContent filter, int beginTime, int endTime)
        {
            // As with clips, Out is recomputed after SetTime, and only the segment's own track is
            // reindexed.
            SetTime(filter, beginTime, endTime);
            filter.Out = (Duration(filter) - 1).ToString();
            var track = FindTrack(filter.TrackID);
            if (track != null)
            {
                Reindex(track);
            }
            return Cmd(EngineAction.UpdateFilter, filter);
        }

        public CommandModel TrimClip(AddFilterContent filter, int trimLeft, int trimRight)
        {
            // Both trims are added to the current ends, exactly as TrimClip does for attach clips.
            return AlterSegment(filter, filter.BeginTime + trimLeft, filter.EndTime + trimRight);
        }
    }
}
