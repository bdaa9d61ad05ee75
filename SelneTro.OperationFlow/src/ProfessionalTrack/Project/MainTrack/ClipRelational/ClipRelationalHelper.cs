/*
 * Builds the delete, trim and add commands used to rearrange clips on the attach tracks, and
 * models those clips as SegmentCopy records that pair a clip's stored position with a proposed
 * one. Callers read the current layout with GetAttachSegments or GetAfterMainTrackAttachSegments,
 * edit the New* fields of the copies, and resolve overlaps with ClippingAttachSegments. Each copy
 * is then turned into a command. The command is chosen by the material type in RawModel._Type
 * together with the runtime content class, and a null result means no command fits. "Track1" is
 * treated as the main track throughout.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Infrastructure.Helpers;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class ClipRelationalHelper
    {
        /// <summary>
        /// Video, animation and text clips must be AddClipContent, and filter, effect and motion
        /// clips must be AddFilterContent. A type with the wrong content class, or any other type,
        /// yields null, so callers have to null-check the result.
        /// </summary>
        public static BaseCommand GenerateDeleteCommand(ContentBase segment,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            switch (segment.RawModel._Type)
            {
                case MaterialType.mt_Video:
                    if (segment is AddClipContent video)
                    {
                        return new BasicMediaDeleteCommand(video, afterExecCmd);
                    }
                    break;
                case MaterialType.mt_Animation:
                    if(segment is AddClipContent animation)
                    {
                        return new BasicDeleteAnimationCommand(animation,afterExecCmd);
                    }
                    break;
                case MaterialType.mt_Text:
                    if(segment is AddClipContent text)
                    {
                        return new BasicDeleteTextCommand(text, afterExecCmd);
                    }
                    break;
                case MaterialType.mt_Filter:
                    if (segment is AddFilterContent filter)
                    {
                        return new BasicTrackFilterDeleteCommand(filter, afterExecCmd);
                    }
                    break;
                case MaterialType.mt_Effect:
                    if (segment is AddFilterContent effect)
                    {
                        return new BasicTrackEffectDeleteCommand(effect, afterExecCmd);
                    }
                    break;
                case MaterialType.mt_Motion:
                    if (segment is AddFilterContent motion)
                    {
                        return new BasicTrackMotionDeleteCommand(motion, afterExecCmd);
                    }
                    break;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// When the proposed end time is negative, or the proposed span converted by GetFPSLength
        /// is under the minimum frame count, the segment is deleted instead of trimmed, so a
        /// segment squeezed to nothing is removed rather than left with an invalid length.
        /// Otherwise the trim command gets the new begin and end plus the change in duration,
        /// NewDuration minus SrcDuration, which is negative when the segment shrank.
        /// </summary>
        public static BaseCommand GenerateUpdateBeginEndTimeCommand(SegmentCopy segment,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            var content = segment.Content;
            var changeDuration = segment.NewDuration - segment.SrcDuration;
            var beginTime = segment.NewBeginTime;
            var endTime = segment.NewEndTime;
            if (endTime < 0 || TimeConverter.GetFPSLength(endTime - beginTime) <
                TimeConverter.GetMinFPS())
            {
                return GenerateDeleteCommand(segment.Content, afterExecCmd);
            }

            return new TrimRightAndUpdateBeginCommand(content, segment.NewBeginTime, segment.NewEndTime,
                changeDuration, afterExecCmd);
        }


        /// <summary>
        /// Re-creates a segment at its NewBeginTime on NewTrackId with NewDuration. Unlike the
        /// delete path, it passes the whole ContentBase to the helpers, which do the class check
        /// themselves and return null on a mismatch; an unknown type also gives null.
        /// </summary>
        public static BaseCommand GenerateAddRelationalClipCommand(SegmentCopy segment,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            var content = segment.Content;
            var type = content.RawModel._Type;
            BaseCommand result = null;
            switch (type)
            {
                case MaterialType.mt_Video:
                    result = AddMediaClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                case MaterialType.mt_Animation:
                    result = AddAnimationClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                case MaterialType.mt_Text:
                    result = AddTextClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                case MaterialType.mt_Filter:
                    result = AddFilterClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                case MaterialType.mt_Effect:
                    result = AddEffectClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                case MaterialType.mt_Motion:
                    result = AddMotionClip(content, segment.NewBeginTime, segment.NewTrackId, segment.NewDuration,
                        afterExecCmd);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Effect, motion and filter clips are rebuilt from RawModel alone, so only the material
        /// model plus the new track, begin and duration reach the add command.
        /// </summary>
        private static BaseCommand AddEffectClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddFilterContent tc)
            {
                return new BasicAddTrackEffectCommand(tc.RawModel, trackId, beginTime, duration, afterExecCmd);
            }

            return null;
        }

        private static BaseCommand AddMotionClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddFilterContent tc)
            {
                return new BasicAddTrackMotionCommand(tc.RawModel, trackId, beginTime, duration, afterExecCmd);
            }

            return null;
        }

        /// <summary>
        /// Animation and text add commands take the whole AddClipContent, and their argument order
        /// is begin, duration, then track id, unlike the filter-family commands.
        /// </summary>
        private static BaseCommand AddAnimationClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddClipContent tc)
            {
                return new BasicAddAnimationCommand(tc, beginTime, duration, trackId, afterExecCmd);
            }

            return null;
        }

        private static BaseCommand AddTextClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddClipContent tc)
            {
                return new BasicAddTextCommand(tc, beginTime, duration, trackId, afterExecCmd);
            }

            return null;
        }


        private static BaseCommand AddFilterClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddFilterContent tc)
            {
                return new BasicAddTrackFilterCommand(tc.RawModel, trackId, beginTime, duration, afterExecCmd);
            }

            return null;
        }

        private static BaseCommand AddMediaClip(ContentBase content, int beginTime, string trackId, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (content is AddClipContent tc)
            {
                // content.In is read with int.Parse, so a non-numeric or null In throws here
                // instead of returning null. The source out point is that in point plus GetOut of
                // the new duration, so a shorter duration also ends the source range earlier.
                // Speed, reverse flag and effect ids are taken from the existing clip.
                int tin = int.Parse(content.In);
                int tout = tin + TimeConverter.GetOut(duration);

                var result = new BasicMediaAddCommand(afterExecCmd, tc.RawModel, trackId, tc.EffectIds,
                    tc.AttributeInfo,
                    beginTime, tc.Resource.GetSpeed(), tc.Resource.GetIsReverse(), tc.Type, tin, tout,
                    tc.SourceSpeedTotalFrames);

                return result;
            }

            return null;
        }


        /// <summary>
        /// Reads every segment once through a single TrackLogic, which is disposed before
        /// returning. The out value is the latest end time on the main track, and the list holds
        /// copies of all other segments, whose New* fields start equal to their stored times.
        /// </summary>
        public static List<SegmentCopy> GetAttachSegments(out int mainTrackMaxTime)
        {
            mainTrackMaxTime = 0;
            using (TrackLogic logic = new TrackLogic())
            {
                var segments = logic.GetSegments("");
                // With no segments on "Track1" the main track end time stays 0.
                mainTrackMaxTime = segments.Where(t => t.TrackID == "Track1").Select(t => t.EndTime)
                    .DefaultIfEmpty(0).Max();
                return SegmentCopy.From(segments.Where(t => t.TrackID != "Track1").ToList());
            }
        }

        /// <summary>
        /// Returns the stored ContentBase objects, not copies, of attach segments that begin
        /// strictly after the main track's last end time. A segment starting exactly at that end is
        /// excluded, and with no main-track segments the list is empty.
        /// </summary>
        public static List<ContentBase> GetAfterMainTrackAttachSegments()
        {
            List<ContentBase> result = new List<ContentBase>();
            using (TrackLogic logic = new TrackLogic())
            {
                var segments = logic.GetSegments("");
                var mainSegment = segments.Where(t => t.TrackID == "Track1");
                if (mainSegment.Count() > 0)
                {
                    int mainTrackMaxTime = mainSegment.Max(t => t.EndTime);
                    result = segments.Where(t => t.TrackID != "Track1" && t.BeginTime > mainTrackMaxTime)
                        .ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves overlaps per target track by editing the New* times of the given copies in
        /// place, so the changes show up in the caller's list. Segments are compared in list order,
        /// not sorted by time, so each one is checked only against an earlier list entry. Copies
        /// shorter than the minimum frame count are left out of the pass and stay unchanged.
        /// </summary>
        public static void ClippingAttachSegments(List<SegmentCopy> attachTrackSegments)
        {
            foreach (string trackId in attachTrackSegments.Select(t => t.NewTrackId).Distinct())
            {
                List<SegmentCopy> segments = attachTrackSegments.Where(t =>
                    t.NewTrackId == trackId && t.NewDuration >= TimeConverter.GetMinFPS()).ToList();
                // A track with zero or one usable segment has nothing to overlap.
                if (segments.Count <= 1)
                {
                    continue;
                }

                for (int i = 1; i < segments.Count; i++)
                {
                    // The previous segment is looked up backwards, skipping any that are too
                    // short. A null means none qualifies, and cur is then left as it is.
                    var pre = FindUpSegments(i - 1, segments);
                    if (pre == null)
                    {
                        continue;
                    }

                    var cur = segments[i];
                    // Overlap means cur starts inside pre's range with both ends inclusive; a cur
                    // that starts before pre's begin is not adjusted.
                    if (cur.NewBeginTime >= pre.NewBeginTime && cur.NewBeginTime <= pre.NewEndTime)
                    {
                        // A segment from the main track keeps its place and cur is pushed to start
                        // at pre's end, with its duration changed by the distance moved, so cur is
                        // shortened rather than shifted whole. Because cur's new times are written
                        // back, the next pair compares against them.
                        if (pre.AddFromMainTrack)
                        {
                            var segDuration = cur.NewDuration;
                            var curEndTime = TimeConverter.GetFPSLength(pre.NewEndTime);

                            var downSegDuration = cur.NewBeginTime - curEndTime;

                            segDuration += downSegDuration;
                            cur.NewBeginTime = curEndTime;
                            cur.NewEndTime = curEndTime + TimeConverter.GetOut(segDuration);
                        }
                        else
                        {
                            // Otherwise the earlier attach segment gives way: its end is cut back
                            // to cur's begin and cur stays where it is.
                            pre.NewEndTime = TimeConverter.GetOut(cur.NewBeginTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards from index i until it reaches a segment whose NewDuration, passed again
        /// through GetFPSLength, meets the minimum frame count. Returns null when i is out of range
        /// or the walk goes past index 0.
        /// </summary>
        private static SegmentCopy FindUpSegments(int i, List<SegmentCopy> attachTrackSegments)
        {
            if (i < 0 || i > attachTrackSegments.Count - 1)
            {
                return null;
            }

            var cur = attachTrackSegments[i];
            if (TimeConverter.GetFPSLength(cur.NewDuration) < TimeConverter.GetMinFPS())
            {
                cur = FindUpSegments(i - 1, attachTrackSegments);
            }


            return cur;
        }
    }

    /// <summary>
    /// Pairs a clip's stored begin and end with proposed ones on one track and holds the related
    /// segment copies; both durations are computed from the begin and end pairs, not stored.
    /// </summary>
    internal class RelationalClip
    {
        public AddClipContent ClipContent { get; set; }
        public string TrackId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public int SrcBeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int SrcEndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public int SrcDuration => TimeConverter.GetFPSLength(SrcEndTime - SrcBeginTime);

        /// <summary>
        /// 开始时间
        /// </summary>
        public int NewBeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int NewEndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public int NewDuration => TimeConverter.GetFPSLength(NewEndTime - NewBeginTime);

        public List<SegmentCopy> Segments { get; set; }
    }

    /// <summary>
    /// Working record of a track segment. The Src* fields keep the stored position while callers
    /// edit the New* fields and NewTrackId, and both durations are recomputed from those pairs on
    /// each read.
    /// </summary>
    internal class SegmentCopy
    {
        /// <summary>
        /// True when the segment was on the main track when copied. ClippingAttachSegments uses it
        /// to decide which of two overlapping segments moves.
        /// </summary>
        public bool AddFromMainTrack { get; set; }
        public string Id { get; set; }
        public ContentBase Content { get; set; }
        public string SrcTrackId { get; set; }
        public string NewTrackId { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public int SrcBeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int SrcEndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public int SrcDuration => TimeConverter.GetFPSLength(SrcEndTime - SrcBeginTime);

        /// <summary>
        /// 开始时间
        /// </summary>
        public int NewBeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int NewEndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public int NewDuration => TimeConverter.GetFPSLength(NewEndTime - NewBeginTime);

        public static List<SegmentCopy> From(List<ContentBase> segments)
        {
            List<SegmentCopy> result = new List<SegmentCopy>();
            foreach (var segment in segments)
            {
                result.Add(From(segment));
            }

            return result;
        }

        /// <summary>
        /// Copies the times, track ids, id and flag into a new instance, so edits to the copy's
        /// times or track do not affect this one.
        /// </summary>
        public SegmentCopy Copy()
        {
            return new SegmentCopy()
            {
                Id = Id,
                Content = Content, SrcTrackId = SrcTrackId, SrcBeginTime = SrcBeginTime, SrcEndTime = SrcEndTime,
                NewBeginTime = NewBeginTime, NewEndTime = NewEndTime, NewTrackId = NewTrackId,
                AddFromMainTrack = AddFromMainTrack,
            };
        }

        /// <summary>
        /// New* starts equal to Src*, so a copy whose New* fields are never edited counts as
        /// unchanged.
        /// </summary>
        public static SegmentCopy From(ContentBase content)
        {
            return new SegmentCopy()
            {
                Id = content.ID,
                SrcTrackId = content.TrackID,
                NewTrackId = content.TrackID,
                Content = content,
                SrcBeginTime = content.BeginTime,
                SrcEndTime = content.EndTime,
                NewBeginTime = content.BeginTime,
                NewEndTime = content.EndTime,
                AddFromMainTrack = content.TrackID == "Track1",
            };
        }
    }
}
