/*
 * Keeps the level-numbered tracks of the current log. For planned edits of media, audio or text,
 * its Find methods work out which text/animation clips would be trimmed, deleted or moved. They
 * only return TextAnimationEntity lists; the callers apply them. Most Find methods estimate the
 * timeline's new end as the larger of the media end and audio end after the edit and pass it to
 * Fit, and same-track collisions go through Overlaps. Times are inclusive frames, and
 * TimeConverter.GetMinFPS() is the shortest length a clip may keep.
 */
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.ProjectService.TrackOper.Logic.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Track
{
    /// <summary>
    /// Simple-track tracks: text/animation tracks over the media row; a text or animation clip must lie
    /// inside the timeline (media and audio) and must not overlap another clip of its track.
    /// </summary>
    public class TrackLogic : LegacyLogicBase, ITrackLogic
    {
        #region Constants
        private const int MaxTrackCount = 10;
        private const string TrackPrefix = "Track";
        #endregion

        #region Tracks
        public List<AddTrackContent> GetAllTrack() => Tracks.OrderBy(t => t.Level).ToList();

        public int GetTrackCount() => Tracks.Count;

        public bool CanAddTrack() => Tracks.Count < MaxTrackCount;

        public bool CanDeleteTrack() => Tracks.Count > 1;

        public AddTrackContent Add()
        {
            // Levels continue after the highest one, starting at 1 for the first track. The id is
            // TrackPrefix plus level + 1, so level 1 gets Track2.
            int level = Tracks.Count == 0 ? 1 : Tracks.Max(t => t.Level) + 1;
            return Add(new AddTrackContent(TrackType.Video, TrackPrefix + (level + 1)) { Level = level });
        }

        public AddTrackContent Add(AddTrackContent track)
        {
            // A track already in the list is not added again.
            if (!Tracks.Contains(track))
            {
                Tracks.Add(track);
            }
            return track;
        }

        public void Delete(AddTrackContent track) => Tracks.Remove(track);

        /// <summary>
        /// Transitions take the index of their clips A and B again after the media row changed.
        /// </summary>
        public void UpdateTransitionRelationIndex()
        {
            // A transition whose clip is no longer in the row keeps its old index.
            foreach (var transition in Transitions)
            {
                var a = Videos.FirstOrDefault(v => v.ID == transition.ClipAID);
                var b = Videos.FirstOrDefault(v => v.ID == transition.ClipBID);
                if (a != null) transition.Index_A = a.Index;
                if (b != null) transition.Index_B = b.Index;
            }
        }

        /// <summary>
        /// This end includes the placeholder; the next method leaves it out of the media end.
        /// </summary>
        public int GetMaxTime() => Math.Max(VideoEnd(), AudioEnd());

        public int GetMaxTimeWhitoutPlaceholder() => Math.Max(VideoEnd(false), AudioEnd());
        #endregion

        #region Rules
        /// <summary>
        /// A null trackId covers every track, and a track with null Segments counts as empty.
        /// </summary>
        private IEnumerable<AddClipContent> TrackClips(string trackId = null) => Tracks.Where(t => trackId == null || t.TrackID == trackId).SelectMany(t => t.Segments ?? new List<AddClipContent>());

        /// <summary>
        /// Text/animation clips a new end of the timeline cuts (Trim) or leaves outside (Delete).
        /// </summary>
        private List<TextAnimationEntity> Fit(int maxTime)
        {
            var result = new List<TextAnimationEntity>();
            foreach (var clip in TrackClips())
            {
                // A clip starting after maxTime is deleted. A clip that only ends after it is cut
                // to end at maxTime, or deleted if the remainder is shorter than GetMinFPS(). For
                // example, maxTime 102 with a clip 100–120 leaves 3 frames, so the clip is deleted
                // when GetMinFPS() exceeds 3 and cut to 100–102 otherwise.
                if (clip.BeginTime > maxTime)
                {
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = TextAnimationAction.Delete, BeginTime = clip.BeginTime, EndTime = clip.EndTime });
                }
                else if (clip.EndTime > maxTime)
                {
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = maxTime - clip.BeginTime + 1 < TimeConverter.GetMinFPS() ? TextAnimationAction.Delete : TextAnimationAction.Trim, BeginTime = clip.BeginTime, EndTime = maxTime });
                }
            }
            return result;
        }

        /// <summary>
        /// Clips of a track that [begin, begin+duration) runs over: trimmed to end before it, cut to begin
        /// after it, or deleted when covered.
        /// </summary>
        private List<TextAnimationEntity> Overlaps(int begin, int end, string trackId, string exceptId)
        {
            var result = new List<TextAnimationEntity>();
            // end is inclusive, and any clip sharing at least one frame with the range is caught.
            // exceptId keeps a moved clip from colliding with itself.
            foreach (var clip in TrackClips(trackId).Where(c => c.ID != exceptId && c.BeginTime <= end && c.EndTime >= begin))
            {
                // Fully covered clips are deleted. A clip starting earlier keeps only its head up
                // to begin - 1, even when it also runs past end. Otherwise the clip keeps its tail
                // from end + 1: with range 50–80, clip 40–60 becomes 40–49 and clip 70–100 becomes
                // 81–100.
                if (clip.BeginTime >= begin && clip.EndTime <= end)
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = TextAnimationAction.Delete, BeginTime = clip.BeginTime, EndTime = clip.EndTime });
                else if (clip.BeginTime < begin)
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = TextAnimationAction.Trim, BeginTime = clip.BeginTime, EndTime = begin - 1 });
                else
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = TextAnimationAction.Trim, BeginTime = end + 1, EndTime = clip.EndTime });
            }
            return result;
        }

        public List<TextAnimationEntity> FindTrimAndDeleteClipByAdd(int startTime, int duration, string trackId) => Overlaps(startTime, startTime + duration - 1, trackId, null);

        public List<TextAnimationEntity> FindTrimAndDeleteClipByAdd(int startTime, int duration, string trackId, bool isSplit) => Overlaps(startTime, startTime + duration - 1, trackId, null);

        /// <summary>
        /// The moved clip keeps its length, so destTime 200 with a duration of 30 checks frames
        /// 200–229.
        /// </summary>
        public List<TextAnimationEntity> FindTrimAndDeleteClipByMove(AddClipContent clip, int destTime, string trackId) => Overlaps(destTime, destTime + Duration(clip) - 1, trackId, clip.ID);

        /// <summary>
        /// The new end assumes the media end changes by trimRight - trimLeft, and it never drops
        /// below the audio end.
        /// </summary>
        public List<TextAnimationEntity> FindTextAnimationChangeByTrimMedia(AddClipContent clip, int trimLeft, int trimRight) => Fit(Math.Max(VideoEnd() - trimLeft + trimRight, AudioEnd()));

        /// <summary>
        /// A move only reorders the row, so the current end is used.
        /// </summary>
        public List<TextAnimationEntity> FindTextAnimationChangeByMoveMedia(int fromIndex, int toIndex) => Fit(GetMaxTime());

        public List<TextAnimationEntity> FindTextAnimationChangeByMediaApplyAll(string clipId, int duration, out int maxTime)
        {
            // A null clipId applies the duration to every clip in the row, placeholder included.
            // The end shifts by the sum of the length changes, so clips of 40 and 60 set to 50
            // shift it by 10 - 10 = 0.
            var clips = Videos.Where(v => clipId == null || v.ID == clipId).ToList();
            int change = clips.Sum(c => duration - Duration(c));
            maxTime = Math.Max(VideoEnd() + change, AudioEnd());
            return Fit(maxTime);
        }

        public List<TextAnimationEntity> FindTrimAndDeleteClipByMediaSpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            // This uses the same length scaling as CheckCanSetSpeed and changes the media end by
            // the difference.
            int newLength = srcSpeedLength <= 0 ? Duration(clip) : (int)Math.Round(Duration(clip) * (double)speedLength / srcSpeedLength);
            return Fit(Math.Max(VideoEnd() + newLength - Duration(clip), AudioEnd()));
        }

        public List<TextAnimationEntity> FindTextAnimationByAudioSpeed(AudioClipContent audio, double speed, int speedLength)
        {
            // An audio without ClipData is treated as starting at frame 0.
            var clip = audio.ClipData ?? new AddClipContent();
            return Fit(Math.Max(VideoEnd(), Math.Max(AudioEnd(), clip.BeginTime + speedLength - 1)));
        }

        public List<TextAnimationEntity> FindTextAnimationByTrimAudio(AudioClipContent audio, int newEndTime)
        {
            // The trimmed audio's old end is replaced by newEndTime, and with no other audio the
            // remaining audio end is 0.
            var others = Audios.Where(a => a != audio).Select(a => a.ClipData?.EndTime ?? 0).DefaultIfEmpty(0).Max();
            return Fit(Math.Max(VideoEnd(), Math.Max(others, newEndTime)));
        }

        public List<TextAnimationEntity> FindTextAnimationByMoveAudio(AudioClipContent audio, int destTime, int duration)
        {
            // destTime + duration - 1 is the moved audio's new last frame.
            var others = Audios.Where(a => a != audio).Select(a => a.ClipData?.EndTime ?? 0).DefaultIfEmpty(0).Max();
            return Fit(Math.Max(VideoEnd(), Math.Max(others, destTime + duration - 1)));
        }

        public List<TextAnimationEntity> FindTextAnimationByDeleteMediaAudio(List<AddClipContent> medias, List<AudioClipContent> audios)
        {
            // The media end falls by the total length of the deleted media. The remaining audio
            // ends come from ClipData only.
            int videoEnd = VideoEnd() - (medias ?? new List<AddClipContent>()).Sum(m => Duration(m));
            int audioEnd = Audios.Where(a => audios == null || !audios.Contains(a)).Select(a => a.ClipData?.EndTime ?? 0).DefaultIfEmpty(0).Max();
            return Fit(Math.Max(videoEnd, audioEnd));
        }

        /// <summary>
        /// Text/animation clips after media and/or audio are added (start and length of each, when given):
        /// clips after the media add point move by its length.
        /// </summary>
        public List<TextAnimationEntity> FindTextAnimationByMediaAudioAdd(int? mediaStart, int? mediaDuration, int? audioStart, int? audioDuration)
        {
            var result = new List<TextAnimationEntity>();
            if (mediaStart.HasValue && mediaDuration.HasValue)
            {
                // Every clip at or after mediaStart moves later by mediaDuration. For example,
                // with mediaStart 100 and mediaDuration 30, a clip at 120–150 moves to 150–180.
                foreach (var clip in TrackClips().Where(c => c.BeginTime >= mediaStart.Value))
                {
                    result.Add(new TextAnimationEntity { ClipContent = clip, Action = TextAnimationAction.Move, BeginTime = clip.BeginTime + mediaDuration.Value, EndTime = clip.EndTime + mediaDuration.Value });
                }
            }
            return result;
        }

        /// <summary>
        /// A text/animation fits at a time on a level when the time is in the timeline; the length is
        /// cut to the next clip and to the end of the timeline.
        /// </summary>
        public bool CanAddTextAnimation(int startTime, int duration, int trackLevel, out int newDuration)
        {
            newDuration = duration;
            // No track at the level counts as an empty track. A start past the timeline end, or
            // inside an existing clip, is refused.
            var track = Tracks.FirstOrDefault(t => t.Level == trackLevel);
            int max = GetMaxTime();
            if (startTime > max || (track != null && track.Segments.Any(c => c.BeginTime <= startTime && c.EndTime >= startTime)))
            {
                return false;
            }
            // The length is cut to end before the next clip and at the timeline end. For example,
            // start 100, next clip at 130 and a request of 50 give 30.
            int limit = max;
            var next = track?.Segments.Where(c => c.BeginTime > startTime).OrderBy(c => c.BeginTime).FirstOrDefault();
            if (next != null)
            {
                limit = Math.Min(limit, next.BeginTime - 1);
            }
            newDuration = Math.Min(duration, limit - startTime + 1);
            return newDuration >= TimeConverter.GetMinFPS();
        }

        public bool CanTrimOfTextAndElement(AddClipContent clip, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            var others = TrackClips(clip.TrackID).Where(c => c.ID != clip.ID).ToList();
            // The clip may grow back to one frame after the previous clip's end and forward to one
            // frame before the next clip's start, never past GetMaxTime(). With no neighbours, the
            // bounds are 0 and GetMaxTime().
            int minBegin = others.Where(c => c.EndTime < clip.BeginTime).Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();
            int maxEnd = Math.Min(GetMaxTime(), others.Where(c => c.BeginTime > clip.EndTime).Select(c => c.BeginTime - 1).DefaultIfEmpty(int.MaxValue).Min());
            int begin = Math.Max(minBegin, clip.BeginTime + leftChanged);
            int end = Math.Min(maxEnd, clip.EndTime + rightChanged);
            newLeftChanged = begin - clip.BeginTime;
            newRightChanged = end - clip.EndTime;
            // The method also returns false when clamping leaves no change, so pushing into a
            // neighbour produces no edit.
            return end - begin + 1 >= TimeConverter.GetMinFPS() && (newLeftChanged != 0 || newRightChanged != 0);
        }

        public bool CanTrim(AddClipContent clip, int srcLength, int leftChanged, int rightChanged, ref int newLeftChanged, ref int newRightChanged)
        {
            int inFrame = int.TryParse(clip.In, out var i) ? i : 0;
            int outFrame = int.TryParse(clip.Out, out var o) ? o : 0;
            // A non-positive srcLength means no known source end, so only the left change is
            // clamped, at frame 0.
            newLeftChanged = Math.Max(leftChanged, -inFrame);
            newRightChanged = srcLength > 0 ? Math.Min(rightChanged, srcLength - 1 - outFrame) : rightChanged;
            return Duration(clip) - newLeftChanged + newRightChanged >= TimeConverter.GetMinFPS();
        }
        #endregion
    }
}
