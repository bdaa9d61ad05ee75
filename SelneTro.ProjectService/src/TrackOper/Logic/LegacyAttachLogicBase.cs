/*
 * Handles clips on the level-numbered tracks of the shared log, outside the media row. Each public
 * method changes a clip's track membership or times in memory and returns the engine command for
 * it. AddClip and DeleteClip are the primitives; AlterClip moves a clip to another track by
 * deleting and re-adding it, and MoveClip and AlterTrack go through AlterClip. Times are inclusive
 * frames, so a clip of duration d starting at b ends at b + d - 1.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic
{
    /// <summary>
    /// Simple-track text and animation clips on the tracks above the media row (a track is picked by level).
    /// </summary>
    public abstract class LegacyAttachLogicBase : LegacyLogicBase
    {
        private AddTrackContent TrackOf(string trackId) => Tracks.FirstOrDefault(t => t.TrackID == trackId);

        private AddTrackContent TrackAt(int level) => Tracks.FirstOrDefault(t => t.Level == level);

        public bool Exists(AddClipContent clip) => Tracks.Any(t => t.Segments.Contains(clip));

        public CommandModel AddClip(AddClipContent clip)
        {
            // A clip whose TrackID matches no track is not stored, but its AddClip command is
            // still returned. A clip already on the track is not added twice.
            var track = TrackOf(clip.TrackID);
            if (track != null && !track.Segments.Contains(clip))
            {
                track.Segments.Add(clip);
                // Re-sorting after the append keeps the track's Segments in BeginTime order.
                track.Segments.Sort((a, b) => a.BeginTime.CompareTo(b.BeginTime));
            }
            return Cmd(EngineAction.AddClip, clip);
        }

        public CommandModel DeleteClip(AddClipContent clip)
        {
            // The clip is removed from every track, so the caller does not need to know which
            // track holds it.
            foreach (var track in Tracks)
            {
                track.Segments.Remove(clip);
            }
            return Cmd(EngineAction.DeleteClip, clip);
        }

        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, int beginTime, int duration, int trackLevel)
        {
            // When no track has the level, TrackAt returns null and TrackID stays null, so the
            // AddClip call below stores nothing. With duration 50 and beginTime 100, Out is 49 and
            // EndTime is 149.
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = TrackAt(trackLevel)?.TrackID,
                RawModel = material,
                Title = material?.DisplayName,
                Resource = material?.SourceFileAddress ?? material?.MaterialPath,
                In = "0",
                Out = (duration - 1).ToString(),
                EffectIds = new List<AddFilterContent>(),
                AttributeInfo = new EffectAttributeModel(),
                BeginTime = beginTime,
                EndTime = beginTime + duration - 1,
            };
            return Tuple.Create(clip, AddClip(clip));
        }

        /// <summary>
        /// A copy of a clip at a time and level.
        /// </summary>
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(AddClipContent source, int beginTime, int duration, int trackLevel)
        {
            var result = AddClipByMaterial(source.RawModel, beginTime, duration, trackLevel);
            // The copy takes the source's resource. It also takes the source's AttributeInfo when
            // the source has one.
            result.Item1.Resource = source.Resource;
            result.Item1.AttributeInfo = source.AttributeInfo ?? result.Item1.AttributeInfo;
            // Each filter of the source is recreated for the new clip through ClipFilters.Create,
            // with the same material and filter type.
            result.Item1.EffectIds.AddRange(ClipFilters.Filters(source).Select(f => ClipFilters.Create(result.Item1, f.RawModel, f.FilterType)));
            return result;
        }

        /// <summary>
        /// Puts a clip on another track (an empty id only sends the clip again).
        /// </summary>
        public CommandModel AlterClip(AddClipContent clip, string trackId)
        {
            // Only a real change of track moves the clip; deleting and re-adding puts it into the
            // new track's sorted Segments. The DeleteClip and AddClip commands are discarded, and
            // only UpdateClip is returned.
            if (!string.IsNullOrEmpty(trackId) && trackId != clip.TrackID)
            {
                DeleteClip(clip);
                clip.TrackID = trackId;
                AddClip(clip);
            }
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// A level with no track gives a null id, so AlterClip only sends an update.
        /// </summary>
        public CommandModel AlterTrack(AddClipContent clip, int trackLevel) => AlterClip(clip, TrackAt(trackLevel)?.TrackID);

        public CommandModel MoveClip(AddClipContent clip, int destTime, string trackId)
        {
            // Duration is read before BeginTime changes, so the clip keeps that length. A duration
            // of 30 moved to frame 200 ends at 229.
            int duration = Duration(clip);
            clip.BeginTime = destTime;
            clip.EndTime = destTime + duration - 1;
            return AlterClip(clip, trackId);
        }

        /// <summary>
        /// Trims one edge: alignment 0 moves the begin, 1 the end, by changed frames.
        /// </summary>
        public CommandModel TrimClip(AddClipContent clip, int alignment, int changed)
        {
            // Any alignment other than 0 moves the end edge.
            if (alignment == 0)
            {
                clip.BeginTime += changed;
            }
            else
            {
                clip.EndTime += changed;
            }
            // Out is rebuilt from the new duration, and In is left as it was.
            clip.Out = (Duration(clip) - 1).ToString();
            return Cmd(EngineAction.UpdateClip, clip);
        }
    }
}
