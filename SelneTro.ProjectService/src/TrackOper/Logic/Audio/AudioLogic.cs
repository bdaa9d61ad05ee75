/*
 * Manages the single simple-track audio row, whose clips are kept in the shared Audios list and
 * whose frame ranges are inclusive, so a clip of duration d starting at s ends at s + d - 1. Each
 * edit first changes the in-memory clip and then returns an engine command built by Cmd. That
 * command carries the inner ClipData when there is one. Overlaps turns a target range into Delete
 * or Trim plans for the clips it covers, and the FindTrimDelete methods use it for adds, moves and
 * trims. Effects live in each audio's Effects list and reach ClipFilters through a temporary clip
 * that shares that list.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Audio
{
    /// <summary>
    /// Simple-track audio row: audio clips that do not overlap; an add or move cuts (Trim) or removes
    /// (Delete) the clips it runs over.
    /// </summary>
    public class AudioLogic : LegacyLogicBase
    {
        #region Constants
        /// <summary>
        /// Track id given to every audio clip and effect holder created here.
        /// </summary>
        private const string AudioTrackId = "AudioTrack0";
        #endregion

        #region Find
        /// <summary>
        /// Returns a sorted copy by start frame; the Audios list itself is not reordered.
        /// </summary>
        public List<AudioClipContent> GetAllAudios() => Audios.OrderBy(a => Begin(a)).ToList();

        public bool GetIsReverse(object resource) => ClipHelper.GetIsReverse(resource);

        public double GetSpeedValue(object resource) => ClipHelper.GetSpeed(resource);

        /// <summary>
        /// Times come from ClipData when present, because that is what the engine command carries;
        /// otherwise the audio's own fields are used.
        /// </summary>
        private static int Begin(AudioClipContent audio) => audio.ClipData?.BeginTime ?? audio.BeginTime;

        private static int End(AudioClipContent audio) => audio.ClipData?.EndTime ?? audio.EndTime;

        /// <summary>
        /// Writes both the audio and its ClipData so that Begin/End and the outer fields stay
        /// equal.
        /// </summary>
        private static void SetTime(AudioClipContent audio, int begin, int end)
        {
            audio.BeginTime = begin;
            audio.EndTime = end;
            if (audio.ClipData != null)
            {
                audio.ClipData.BeginTime = begin;
                audio.ClipData.EndTime = end;
            }
        }

        /// <summary>
        /// Audio is added at the time, or at the end of the clip lying under it.
        /// </summary>
        public int GetAudioAddStartTime(int time)
        {
            // The test includes both ends: with a clip at 100..199, time 199 gives 200, and time
            // 200 also gives 200 because no clip covers it.
            var under = Audios.FirstOrDefault(a => Begin(a) <= time && End(a) >= time);
            return under == null ? time : End(under) + 1;
        }

        /// <summary>
        /// Room at a time: false when a clip lies under it; the length is cut to the next clip.
        /// </summary>
        public bool CanAdd(int beginTime, ref int duration)
        {
            // A start inside an existing clip, including its first and last frame, leaves no room.
            if (Audios.Any(a => Begin(a) <= beginTime && End(a) >= beginTime))
            {
                return false;
            }
            // This is the start of the nearest later clip, or int.MaxValue when none follows, in
            // which case the length is left unchanged.
            var next = Audios.Where(a => Begin(a) > beginTime).Select(Begin).DefaultIfEmpty(int.MaxValue).Min();
            // Worked example: begin 100, duration 80 and a next clip at 150 give duration 50,
            // covering frames 100..149. The long cast keeps int.MaxValue minus a negative begin
            // from overflowing.
            duration = (int)Math.Min(duration, (long)next - beginTime);
            // The cut length must still reach the minimum frame count from
            // TimeConverter.GetMinFPS.
            return duration >= TimeConverter.GetMinFPS();
        }
        #endregion

        #region Add / delete
        public Tuple<AudioClipContent, CommandModel> AddAudio(int startTime, MaterialModel material, int inFrame, int duration, double speed, bool reverse)
        {
            // In and Out are source frames stored as strings. Out and EndTime are inclusive, so In
            // 30 with duration 60 gives Out 89. A speed of zero or below is sent as 1.
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = AudioTrackId,
                RawModel = material,
                Title = material?.DisplayName,
                Resource = ClipHelper.BuildResource(material?.SourceFileAddress ?? material?.MaterialPath, speed <= 0 ? 1 : speed, reverse),
                In = inFrame.ToString(),
                Out = (inFrame + duration - 1).ToString(),
                EffectIds = new List<AddFilterContent>(),
                BeginTime = startTime,
                EndTime = startTime + duration - 1,
            };
            // The wrapper shares the clip's ID and times, so later edits through SetTime keep both
            // in step.
            var audio = new AudioClipContent { ID = clip.ID, TrackID = AudioTrackId, ClipData = clip, BeginTime = clip.BeginTime, EndTime = clip.EndTime };
            return Tuple.Create(audio, AddAudio(audio));
        }

        public CommandModel AddAudio(AudioClipContent audio)
        {
            // A duplicate add leaves one list entry, but a command is still returned each time.
            if (!Audios.Contains(audio))
            {
                Audios.Add(audio);
            }
            // Sends ClipData when present, else the audio object itself; delete and move use the
            // same fallback.
            return Cmd(EngineAction.AddClip, audio.ClipData ?? (object)audio);
        }

        public CommandModel DeleteAudio(AudioClipContent audio)
        {
            Audios.Remove(audio);
            return Cmd(EngineAction.DeleteClip, audio.ClipData ?? (object)audio);
        }
        #endregion

        #region Overlaps
        private List<AudioOperEntity> Overlaps(int begin, int end, AudioClipContent except)
        {
            // Every clip that touches begin..end, except the one passed as except, yields one plan
            // entry.
            var result = new List<AudioOperEntity>();
            foreach (var audio in Audios.Where(a => a != except && Begin(a) <= end && End(a) >= begin))
            {
                // Fully covered clips are deleted. A clip starting before the range keeps its head
                // up to begin - 1, and Change is the negative shrink of its end; otherwise it
                // keeps its tail from end + 1, and Change is the shift of its start. For the range
                // 100..199, clip 50..120 becomes 50..99 with Change -21, and clip 180..260 becomes
                // 200..260 with Change 20. A clip spanning the whole range takes the head case
                // only.
                if (Begin(audio) >= begin && End(audio) <= end)
                    result.Add(new AudioOperEntity { Action = AudioOperAction.Delete, ClipContent = audio, BeginTime = Begin(audio), EndTime = End(audio) });
                else if (Begin(audio) < begin)
                    result.Add(new AudioOperEntity { Action = AudioOperAction.Trim, ClipContent = audio, Change = begin - 1 - End(audio), BeginTime = Begin(audio), EndTime = begin - 1 });
                else
                    result.Add(new AudioOperEntity { Action = AudioOperAction.Trim, ClipContent = audio, Change = end + 1 - Begin(audio), BeginTime = end + 1, EndTime = End(audio) });
            }
            return result;
        }

        /// <summary>
        /// Clips an audio added at a time runs over (it lasts until the next clip).
        /// </summary>
        public List<AudioOperEntity> FindTrimDeleteAudioByAddAudio(int startTime)
        {
            // Only the single frame startTime is tested, so a clip is reported only when it lies
            // under that frame.
            return Overlaps(startTime, startTime, null);
        }

        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, int beginTime, int endTime) => Overlaps(beginTime, endTime, audio);

        /// <summary>
        /// Clips of a list the audio runs over at its place.
        /// </summary>
        public List<AudioOperEntity> FindTrimDeleteClipByMove(AudioClipContent audio, List<AudioClipContent> audios)
        {
            // A null list keeps all overlaps; otherwise only clips in the list are reported.
            return Overlaps(Begin(audio), End(audio), audio).Where(o => audios == null || audios.Contains(o.ClipContent)).ToList();
        }

        public List<AudioOperEntity> FindTrimDeleteClipByTrim(AudioClipContent audio, int leftChanged, int rightChanged)
        {
            // The range is the audio's place after the trim, so a negative leftChanged widens it
            // to the left.
            return Overlaps(Begin(audio) + leftChanged, End(audio) + rightChanged, audio);
        }

        public bool AudioCanMove(AudioClipContent audio, int destTime, out int beginTime, out int endTime)
        {
            // The start is clamped at 0 and the length is kept. The result is false when the clip
            // would not actually move.
            beginTime = Math.Max(0, destTime);
            endTime = beginTime + End(audio) - Begin(audio);
            return beginTime != Begin(audio);
        }
        #endregion

        #region Move / trim / speed
        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int endTime)
        {
            SetTime(audio, beginTime, endTime);
            return Cmd(EngineAction.UpdateClip, audio.ClipData ?? (object)audio);
        }

        public CommandModel MoveClip(AudioClipContent audio, int beginTime, int inFrame, int outFrame)
        {
            if (audio.ClipData != null)
            {
                audio.ClipData.In = inFrame.ToString();
                audio.ClipData.Out = outFrame.ToString();
            }
            return MoveClip(audio, beginTime, beginTime + outFrame - inFrame);
        }

        public bool CanTrim(AddClipContent clip, int leftChanged, int rightChanged, ref int newLeftChanged, ref int newRightChanged)
        {
            // In or Out values that do not parse are read as 0.
            int inFrame = int.TryParse(clip.In, out var i) ? i : 0;
            int outFrame = int.TryParse(clip.Out, out var o) ? o : 0;
            int maxOut = ClipHelper.GetSpeedPropertyLength(clip, 0.0, true) - 1;
            // A negative leftChanged extends the left edge. It may extend by at most In frames of
            // source and may not go before frame 0 on the timeline.
            newLeftChanged = Math.Max(Math.Max(leftChanged, -inFrame), -clip.BeginTime);
            // The right edge is limited by the source length at the clip's speed, taken from
            // ClipHelper.GetSpeedPropertyLength.
            newRightChanged = Math.Min(rightChanged, maxOut - outFrame);
            // Accepts the trim only if the resulting length still reaches the minimum frame count.
            return clip.EndTime - clip.BeginTime + 1 - newLeftChanged + newRightChanged >= TimeConverter.GetMinFPS();
        }

        public CommandModel TrimAudio(AudioClipContent audio, int trimLeft, int trimRight)
        {
            var clip = audio.ClipData;
            if (clip != null)
            {
                // In and Out shift by the same amounts as the timeline edges, and each is clamped
                // at 0.
                clip.In = Math.Max(0, (int.TryParse(clip.In, out var i) ? i : 0) + trimLeft).ToString();
                clip.Out = Math.Max(0, (int.TryParse(clip.Out, out var o) ? o : 0) + trimRight).ToString();
            }
            return MoveClip(audio, Begin(audio) + trimLeft, End(audio) + trimRight);
        }

        public bool CheckUseSpeed(AudioClipContent audio, double speed)
        {
            if (speed <= 0 || audio.ClipData == null)
            {
                return false;
            }
            // The new length is the current length times the current speed divided by the new
            // speed; for example, 100 frames at speed 1 changed to speed 2 gives 50.
            int length = (int)Math.Round((End(audio) - Begin(audio) + 1) * ClipHelper.GetSpeed(audio.ClipData.Resource) / speed);
            return length >= TimeConverter.GetMinFPS();
        }

        public CommandModel SpeedAudio(AudioClipContent audio, int speedLength, double speed, double srcSpeed, bool reverse)
        {
            // Delegates to the professional-track AudioLogic on ClipData, then copies the
            // resulting times back to the wrapper. ClipData is read without a null check here.
            using (var logic = new ProfessionalTrack.Logic.Audio.AudioLogic())
            {
                var command = logic.SpeedAudio(audio.ClipData, speedLength, speed, srcSpeed, reverse);
                SetTime(audio, audio.ClipData.BeginTime, audio.ClipData.EndTime);
                return command;
            }
        }
        #endregion

        #region Effects
        private static AddClipContent Holder(AudioClipContent audio)
        {
            // Creates the Effects list if it is missing, so any change ClipFilters makes to the
            // holder's EffectIds lands in the audio's Effects.
            audio.Effects = audio.Effects ?? new List<AddFilterContent>();
            return new AddClipContent { ID = audio.ID, TrackID = AudioTrackId, EffectIds = audio.Effects };
        }

        public void GetAudioEffect(List<AddFilterContent> effects, out int fadeIn, out int fadeOut, out double volume)
        {
            // Reads fades and volume from a temporary clip holding the given filters. A volume
            // that does not parse as an invariant-culture number counts as 1.
            var audio = ClipFilters.GetAudio(new AddClipContent { EffectIds = effects ?? new List<AddFilterContent>() });
            fadeIn = audio.FadeIn;
            fadeOut = audio.FadeOut;
            volume = double.TryParse(audio.VolumeGain, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 1;
        }

        public CommandModel AddAudioEffects(AudioClipContent audio, List<AddFilterContent> effects, bool isSplit)
        {
            var command = new CommandModel();
            audio.Effects = audio.Effects ?? new List<AddFilterContent>();
            foreach (var effect in effects ?? new List<AddFilterContent>())
            {
                // For a split, each filter is created fresh for this audio with a copied Property
                // dictionary, so the two halves do not share filter objects; otherwise the given
                // filter is reused.
                var filter = isSplit ? ClipFilters.Create(Holder(audio), effect.RawModel, effect.FilterType) : effect;
                if (isSplit)
                {
                    filter.Property = effect.Property == null ? filter.Property : new Dictionary<object, object>(effect.Property);
                }
                // A duplicate filter is not listed twice, but an AddFilter command is still added
                // for it.
                if (!audio.Effects.Contains(filter))
                {
                    audio.Effects.Add(filter);
                }
                command.Combine(Cmd(EngineAction.AddFilter, filter));
            }
            return command;
        }

        public CommandModel AddAudioEffects(AudioClipContent audio, List<AddFilterContent> effects) => AddAudioEffects(audio, effects, false);

        public CommandModel DeleteAudioEffects(AudioClipContent audio)
        {
            var command = new CommandModel();
            // Iterates over a copy and sends one DeleteFilter per effect, then empties the list.
            foreach (var effect in (audio.Effects ?? new List<AddFilterContent>()).ToList())
            {
                command.Combine(Cmd(EngineAction.DeleteFilter, effect));
            }
            audio.Effects?.Clear();
            return command;
        }

        public CommandModel UpdateAudioEffects(AudioClipContent audio, int fadeIn, int fadeOut, double volume)
        {
            // Volume is written with the invariant culture, matching how GetAudioEffect parses it.
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetAudio(Holder(audio), fadeIn, fadeOut, volume.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sends the volume filter again; with fitLength the fades are cut to the clip length.
        /// </summary>
        public CommandModel UpdateAudioEffects(AudioClipContent audio, bool fitLength)
        {
            var holder = Holder(audio);
            var current = ClipFilters.GetAudio(holder);
            int length = End(audio) - Begin(audio) + 1;
            // Fades are capped at the clip length in frames, so a 120-frame fade on a 90-frame
            // clip becomes 90. The volume is kept as it is.
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetAudio(holder, fitLength ? Math.Min(current.FadeIn, length) : current.FadeIn, fitLength ? Math.Min(current.FadeOut, length) : current.FadeOut, current.VolumeGain));
        }

        public CommandModel ChangeAudioProperties(AudioClipContent audio, double volume, int fadeIn, int fadeOut) => UpdateAudioEffects(audio, fadeIn, fadeOut, volume);
        #endregion
    }
}
