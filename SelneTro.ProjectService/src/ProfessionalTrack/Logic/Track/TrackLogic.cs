using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Track
{
    /// <summary>
    /// Tracks of the timeline: add/delete/lock, lookups of clips by time, and free room for adds, moves and trims.
    /// </summary>
    public class TrackLogic : LogicBase
    {
        #region Constants
        /// <summary>
        /// Most video (material) tracks a project can have.
        /// </summary>
        private const int MaterialTrackMaxCount = 20;
        private const int AudioTrackMaxCount = 20;
        #endregion

        #region Tracks
        public static int GetMaterialTrackMaxCount() => MaterialTrackMaxCount;

        public static int GetAudioTrackMaxCount() => AudioTrackMaxCount;

        public int GetVideoTrackCount() => VideoTracks.Count;

        public int GetAudioTrackCount() => AudioTracks.Count;

        /// <summary>
        /// A copy of the video track list (ordered by level), so callers may remove from it.
        /// </summary>
        public List<TrackContent> GetAllVideoTrack() => VideoTracks.OrderBy(t => t.Level).ToList();

        public List<TrackContent> GetAllAudioTrack() => AudioTracks.OrderBy(t => t.Level).ToList();

        public string GetVideoTrackId(int number) => VideoTrackPrefix + number;

        public string GetAudioTrackId(int number) => AudioTrackPrefix + number;

        public TrackContent GetTrackContentByTrackId(string trackId) => FindTrack(trackId);

        public bool CanAddTrack() => VideoTracks.Count < MaterialTrackMaxCount;

        /// <summary>
        /// True when a video track other than the main track or an audio track other than AudioTrack0 is empty.
        /// </summary>
        public bool CanDeleteEmptyTrack()
        {
            return VideoTracks.Any(t => t.ID != MainTrackId && SegmentsOf(t).Count == 0)
                || AudioTracks.Any(t => t.ID != GetAudioTrackId(0) && SegmentsOf(t).Count == 0);
        }

        /// <summary>
        /// Adds a new video track on top ("Track" + number).
        /// </summary>
        public TrackContent Add()
        {
            if (!CanAddTrack())
            {
                return null;
            }
            int level = VideoTracks.Count == 0 ? 1 : VideoTracks.Max(t => t.Level) + 1;
            var track = new TrackContent(TrackType.Video, GetVideoTrackId(level), false) { Level = level };
            return Add(track);
        }

        /// <summary>
        /// Puts a kept track back (redo).
        /// </summary>
        public TrackContent Add(TrackContent track)
        {
            if (track != null && !VideoTracks.Contains(track))
            {
                VideoTracks.Add(track);
            }
            return track;
        }

        public void Delete(TrackContent track)
        {
            VideoTracks.Remove(track);
        }

        public TrackContent AddAudioTrack()
        {
            if (AudioTracks.Count >= AudioTrackMaxCount)
            {
                return null;
            }
            int level = AudioTracks.Count == 0 ? 0 : AudioTracks.Max(t => t.Level) + 1;
            var track = new TrackContent(TrackType.Audio, GetAudioTrackId(level), false) { Level = level };
            return AddAudioTrack(track);
        }

        public TrackContent AddAudioTrack(TrackContent track)
        {
            if (track != null && !AudioTracks.Contains(track))
            {
                AudioTracks.Add(track);
            }
            return track;
        }

        public void DeleteAudioTrack(TrackContent track)
        {
            AudioTracks.Remove(track);
        }
        #endregion

        #region Segments
        /// <summary>
        /// Contents of the video track (all video tracks when no id).
        /// </summary>
        public IEnumerable<ContentBase> GetSegments(string trackId) => string.IsNullOrEmpty(trackId) ? VideoContents() : Contents(trackId);

        public IEnumerable<ContentBase> GetSegments() => VideoContents();

        public IEnumerable<ContentBase> GetSegmentsWithoutTransition(string trackId) => GetSegments(trackId).Where(c => !(c is TransitionContent)).ToList();

        public IEnumerable<ContentBase> GetSegmentsWithoutTransition() => GetSegmentsWithoutTransition(null);

        public IEnumerable<AddClipContent> GetAudioSegments(string trackId) => Contents(trackId).OfType<AddClipContent>().ToList();

        public ContentBase FindClip(string id, string trackId) => Find<ContentBase>(id, trackId);

        /// <summary>
        /// Contents with the given ids, whatever track holds them.
        /// </summary>
        public IList<ContentBase> GetClipContentList(string[] ids)
        {
            var all = Contents();
            return ids == null ? new List<ContentBase>() : ids.Select(id => all.FirstOrDefault(c => c.ID == id)).Where(c => c != null).ToList();
        }

        /// <summary>
        /// Last frame of the timeline (0 when empty).
        /// </summary>
        public int GetMaxTime() => MaxTime();

        /// <summary>
        /// Contents of a track that end at or after the time.
        /// </summary>
        public IEnumerable<ContentBase> FindAfterTimeContent(int time, string trackId)
        {
            return Contents(trackId).Where(c => !(c is TransitionContent) && c.EndTime >= time).ToList();
        }

        public ContentBase FirstClipAfterTime(int time, string trackId, string exceptId)
        {
            return Contents(trackId).Where(c => !(c is TransitionContent) && c.ID != exceptId && c.BeginTime >= time).OrderBy(c => c.BeginTime).FirstOrDefault();
        }

        public ContentBase FirstAudioClipAfterTime(int time, string trackId) => FirstClipAfterTime(time, trackId, null);

        public AddClipContent GetCurrentTimeAudioClip(int time, string trackId)
        {
            return GetAudioSegments(trackId).FirstOrDefault(c => c.BeginTime <= time && c.EndTime >= time);
        }

        /// <summary>
        /// Clips under a frame, upper tracks first; onlyVisual leaves out audio tracks.
        /// </summary>
        public List<ContentBase> GetFrameClip(int frame, bool onlyVisual)
        {
            var tracks = onlyVisual ? VideoTracks.OrderByDescending(t => t.Level) : AllTracks.OrderByDescending(t => t.Level);
            return tracks.SelectMany(t => SegmentsOf(t)).Select(s => s.Content)
                .Where(c => c != null && !(c is TransitionContent) && c.BeginTime <= frame && c.EndTime >= frame).ToList();
        }

        /// <summary>
        /// Whether any unlocked clip lies under the split frame with room on both sides.
        /// </summary>
        public bool CanShowSplit(int splitTime)
        {
            return GetFrameClip(splitTime, false).Any(c => !(FindTrack(c.TrackID)?.IsLocked ?? false) && CheckCanSplit(splitTime, c));
        }

        /// <summary>
        /// A clip splits at a frame when both parts keep the minimum length.
        /// </summary>
        public bool CheckCanSplit(int splitTime, ContentBase content)
        {
            if (content == null)
            {
                return false;
            }
            int min = Infrastructure.Helpers.TimeConverter.GetMinFPS();
            return splitTime - content.BeginTime >= min && content.EndTime - splitTime + 1 >= min;
        }
        #endregion

        #region Add / move / trim room
        /// <summary>
        /// Index the clip gets on its track when moved to [begin, end].
        /// </summary>
        public int CalcSameTrackMoveIndex(AddClipContent clip, int beginTime, int endTime)
        {
            return Contents(clip.TrackID).OfType<AddClipContent>().Count(c => c.ID != clip.ID && c.BeginTime < beginTime);
        }

        /// <summary>
        /// Room for an attach-track clip of a duration at a time on the track after a "+" add: the track
        /// itself when free, else the first track (upwards) that is free; the length is cut to the next clip.
        /// </summary>
        public bool CalcAttachPlusAdd(int startTime, int duration, string trackId, string[] selectedIds, out string newTrackId, out int newDuration)
        {
            return CalcAdd(VideoTracks.Where(t => t.ID != MainTrackId), NextVideoTrackId(), CanAddTrack(), startTime, duration, trackId, out newTrackId, out newDuration);
        }

        public bool CalcAttachDragAdd(int startTime, int duration, string trackId, out string newTrackId, out int newDuration)
        {
            return CalcAdd(VideoTracks.Where(t => t.ID == trackId), trackId == NextVideoTrackId() ? trackId : null, CanAddTrack(), startTime, duration, trackId, out newTrackId, out newDuration);
        }

        public bool CalcAudioPlusAdd(int startTime, int duration, string trackId, string[] selectedIds, out string newTrackId, out int newDuration)
        {
            return CalcAdd(AudioTracks, NextAudioTrackId(), AudioTracks.Count < AudioTrackMaxCount, startTime, duration, trackId, out newTrackId, out newDuration);
        }

        public bool CalcAudioDragAdd(int startTime, int duration, string trackId, out string newTrackId, out int newDuration)
        {
            return CalcAdd(AudioTracks.Where(t => t.ID == trackId), trackId == NextAudioTrackId() ? trackId : null, AudioTracks.Count < AudioTrackMaxCount, startTime, duration, trackId, out newTrackId, out newDuration);
        }

        /// <summary>
        /// Id the next added video track gets ("Track" + count + 1, as the timeline names its new-track row).
        /// </summary>
        private string NextVideoTrackId() => GetVideoTrackId(VideoTracks.Count + 1);

        private string NextAudioTrackId() => GetAudioTrackId(AudioTracks.Count);

        /// <summary>
        /// The wanted track first, then the others by level: the first unlocked one free at the time takes the
        /// clip, its length cut to the next clip; when none has room the clip goes on a new track (if allowed).
        /// </summary>
        private bool CalcAdd(IEnumerable<TrackContent> candidates, string newTrack, bool canAddTrack, int startTime, int duration, string trackId, out string newTrackId, out int newDuration)
        {
            newTrackId = trackId;
            newDuration = duration;
            int min = Infrastructure.Helpers.TimeConverter.GetMinFPS();
            foreach (var track in candidates.OrderBy(t => t.ID == trackId ? 0 : 1).ThenBy(t => t.Level))
            {
                if (track.IsLocked || !IsFree(track.ID, startTime, startTime))
                {
                    continue;
                }
                var next = Contents(track.ID).Where(c => !(c is TransitionContent) && c.BeginTime > startTime).OrderBy(c => c.BeginTime).FirstOrDefault();
                int length = next == null ? duration : Math.Min(duration, next.BeginTime - startTime);
                if (length >= min)
                {
                    newTrackId = track.ID;
                    newDuration = length;
                    return true;
                }
            }
            if (newTrack != null && canAddTrack && duration >= min)
            {
                newTrackId = newTrack;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Place of an attach-track content moved to a time and track: accepted when the room is free;
        /// otherwise the nearest free place on the track before/after the blocking clip. No trims are made.
        /// </summary>
        public bool CalcAttachClipMove(ContentBase content, int beginTime, string trackId, bool sliceRelational, out int newBeginTime, out string newTrackId, out int trimLeft, out int trimRight)
        {
            trimLeft = 0;
            trimRight = 0;
            newTrackId = string.IsNullOrEmpty(trackId) ? content.TrackID : trackId;
            return CalcMove(content, Math.Max(0, beginTime), newTrackId, out newBeginTime);
        }

        public bool CalcAudioClipMove(ContentBase content, int beginTime, string trackId, out int newBeginTime, out string newTrackId, out int trimLeft, out int trimRight)
        {
            trimLeft = 0;
            trimRight = 0;
            newTrackId = string.IsNullOrEmpty(trackId) ? content.TrackID : trackId;
            return CalcMove(content, Math.Max(0, beginTime), newTrackId, out newBeginTime);
        }

        private bool CalcMove(ContentBase content, int beginTime, string trackId, out int newBeginTime)
        {
            newBeginTime = beginTime;
            var track = FindTrack(trackId);
            if (track == null)
            {
                // The timeline's new-track row: the move adds the track.
                return (trackId == NextVideoTrackId() && CanAddTrack()) || (trackId == NextAudioTrackId() && AudioTracks.Count < AudioTrackMaxCount);
            }
            if (track.IsLocked)
            {
                return false;
            }
            int length = Duration(content) - 1;
            if (IsFree(trackId, beginTime, beginTime + length, content.ID))
            {
                return true;
            }
            var blocking = Contents(trackId).Where(c => !(c is TransitionContent) && c.ID != content.ID && c.BeginTime <= beginTime + length && c.EndTime >= beginTime).OrderBy(c => c.BeginTime).First();
            foreach (var candidate in new[] { blocking.EndTime + 1, blocking.BeginTime - length - 1 })
            {
                if (candidate >= 0 && IsFree(trackId, candidate, candidate + length, content.ID))
                {
                    newBeginTime = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trim of a clip to a new length (source length srcLength): the change of the right edge is cut so
        /// the clip does not run into the next one. Returns the resulting left trim and right trim.
        /// </summary>
        public bool CanTrim(AddClipContent clip, int srcLength, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            newLeftChanged = leftChanged;
            newRightChanged = rightChanged;
            if (clip == null)
            {
                return false;
            }
            int min = Infrastructure.Helpers.TimeConverter.GetMinFPS();
            int begin = Math.Max(0, clip.BeginTime + leftChanged);
            newLeftChanged = begin - clip.BeginTime;
            int end = clip.EndTime + rightChanged;
            var next = Contents(clip.TrackID).Where(c => !(c is TransitionContent) && c.ID != clip.ID && c.BeginTime > clip.BeginTime).OrderBy(c => c.BeginTime).FirstOrDefault();
            if (next != null && clip.TrackID != MainTrackId && end >= next.BeginTime)
            {
                end = next.BeginTime - 1;
            }
            newRightChanged = end - clip.EndTime;
            return end - begin + 1 >= min && (newLeftChanged != 0 || newRightChanged != 0);
        }

        /// <summary>
        /// Trim of an attach element (text, sticker, filter...): edges are held at the neighbours.
        /// </summary>
        public bool AttachElementCanTrim(ContentBase content, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            var others = Contents(content.TrackID).Where(c => !(c is TransitionContent) && c.ID != content.ID).ToList();
            var prev = others.Where(c => c.EndTime < content.BeginTime).OrderByDescending(c => c.EndTime).FirstOrDefault();
            var next = others.Where(c => c.BeginTime > content.EndTime).OrderBy(c => c.BeginTime).FirstOrDefault();
            int begin = Math.Max(prev == null ? 0 : prev.EndTime + 1, content.BeginTime + leftChanged);
            int end = content.EndTime + rightChanged;
            if (next != null)
            {
                end = Math.Min(end, next.BeginTime - 1);
            }
            newLeftChanged = begin - content.BeginTime;
            newRightChanged = end - content.EndTime;
            return end - begin + 1 >= Infrastructure.Helpers.TimeConverter.GetMinFPS();
        }

        /// <summary>
        /// What an attach-track add at a time runs into: the segment lying under the time is trimmed to end
        /// before it (or deleted when that leaves it too short).
        /// </summary>
        public SegmentsByAddClipContentEntity FindTrimDeleteSegmentsByAddClipContent(int startTime, string trackId)
        {
            var result = new SegmentsByAddClipContentEntity();
            var under = Contents(trackId).Where(c => !(c is TransitionContent) && c.BeginTime <= startTime && c.EndTime >= startTime).FirstOrDefault();
            if (under == null)
            {
                return result;
            }
            if (startTime - under.BeginTime >= Infrastructure.Helpers.TimeConverter.GetMinFPS())
            {
                result.TrimSegment = under;
                result.TrimLeft = 0;
                result.TrimRight = startTime - 1 - under.EndTime;
            }
            else
            {
                result.DeleteSegment = under;
            }
            var transitions = Contents(trackId).OfType<TransitionContent>().Where(t => t.ClipAID == under.ID || t.ClipBID == under.ID).Cast<ContentBase>().ToList();
            if (transitions.Count > 0)
            {
                result.DeleteTransitions = transitions;
            }
            return result;
        }
        #endregion
    }
}
