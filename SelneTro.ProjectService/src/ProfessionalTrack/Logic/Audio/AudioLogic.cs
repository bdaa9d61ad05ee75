/*
 * Edits audio clips in the shared track model and returns a CommandModel describing each edit for
 * the engine. Each edit first changes the clip or its track (Insert, Remove, SetTime, Reindex) and
 * then wraps the clip in a command with Cmd; MoveTrimAudio chains several of these commands into
 * one. CanTrim and CheckUseSpeed only report whether a change fits, and TrimAudio and SpeedAudio
 * apply their values without checking. Times are frames with an inclusive EndTime, and In/Out are
 * kept as strings that read as 0 when they don't parse. Volume and fades live in the clip's Volume
 * filter, reached through ClipFilters.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Audio
{
    /// <summary>
    /// Audio clips on the audio tracks ("AudioTrack0.."): add, delete, trim, move, speed and volume/fades.
    /// </summary>
    public class AudioLogic : LogicBase
    {
        #region Find
        /// <summary>
        /// Find searches the given track first and then every track, so a stale trackId still finds
        /// the clip.
        /// </summary>
        public AddClipContent FindClip(string id, string trackId) => Find<AddClipContent>(id, trackId);

        public bool GetIsReverse(object resource) => ClipHelper.GetIsReverse(resource);

        public double GetSpeedValue(object resource) => ClipHelper.GetSpeed(resource);
        #endregion

        #region Add / delete
        /// <summary>
        /// Creates an audio clip from a material: source in frame, timeline length, speed and direction.
        /// </summary>
        public Tuple<AddClipContent, CommandModel> AddAudio(int startTime, MaterialModel material, string trackId, int inFrame, int duration, double speed, bool reverse, List<AddFilterContent> effects, bool isSplit)
        {
            // An empty trackId places the clip on AudioTrack0, and a speed of 0 or less is built
            // into the resource as 1. Speed does not change the length here: for inFrame 10,
            // duration 50 and startTime 100, Out is 59 and the clip spans frames 100 to 149.
            // EffectIds is a new list that holds the same filter objects.
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = string.IsNullOrEmpty(trackId) ? AudioTrackPrefix + 0 : trackId,
                RawModel = material,
                Title = material?.DisplayName,
                Resource = ClipHelper.BuildResource(material?.SourceFileAddress ?? material?.MaterialPath, speed <= 0 ? 1 : speed, reverse),
                In = inFrame.ToString(),
                Out = (inFrame + duration - 1).ToString(),
                EffectIds = effects?.Select(e => e).ToList() ?? new List<AddFilterContent>(),
                SourceDuration = material?.FpsLength ?? 0,
            };
            SetTime(clip, startTime, startTime + duration - 1);
            // If the clip's track is not in the model, Insert adds nothing, but the AddClip
            // command is still returned.
            return Tuple.Create(clip, AddAudio(clip));
        }

        public CommandModel AddAudio(AddClipContent clip)
        {
            Insert(clip, MaterialType.Audio);
            return Cmd(EngineAction.AddClip, clip);
        }

        public CommandModel DeleteAudio(AddClipContent clip)
        {
            // Remove matches by reference or by ID on whichever track holds the clip, then
            // renumbers that track.
            Remove(clip);
            return Cmd(EngineAction.DeleteClip, clip);
        }
        #endregion

        #region Time
        /// <summary>
        /// A trim keeps the source range and does not run into the neighbours on the track.
        /// </summary>
        public bool CanTrim(AddClipContent clip, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            // A negative change extends an edge and a positive one shortens it. The left edge may
            // not go before the frame after the previous neighbour (0 when there is none) or push
            // In below 0. For Begin 100, In 20, a neighbour ending at 89 and leftChanged -30, the
            // result is max(-30, -10, -20) = -10. The right edge is held back by the next
            // neighbour and by the source length at the clip's speed.
            var others = Contents(clip.TrackID).Where(c => c.ID != clip.ID).ToList();
            int minBegin = others.Where(c => c.EndTime < clip.BeginTime).Select(c => c.EndTime + 1).DefaultIfEmpty(0).Max();
            int maxEnd = others.Where(c => c.BeginTime > clip.EndTime).Select(c => c.BeginTime - 1).DefaultIfEmpty(int.MaxValue).Min();
            int inFrame = int.TryParse(clip.In, out var i) ? i : 0;
            int maxOut = ClipHelper.GetSpeedPropertyLength(clip, 0.0, true) - 1;
            newLeftChanged = Math.Max(Math.Max(leftChanged, minBegin - clip.BeginTime), -inFrame);
            int outFrame = int.TryParse(clip.Out, out var o) ? o : 0;
            newRightChanged = Math.Min(Math.Min(rightChanged, maxEnd - clip.EndTime), maxOut - outFrame);
            return Duration(clip) - newLeftChanged + newRightChanged >= TimeConverter.GetMinFPS();
        }

        public CommandModel TrimAudio(AddClipContent clip, int trimLeft, int trimRight)
        {
            // A positive trimLeft moves both In and Begin forward. In and Out never go below 0,
            // and SetTime keeps End at or after Begin.
            clip.In = Math.Max(0, (int.TryParse(clip.In, out var i) ? i : 0) + trimLeft).ToString();
            clip.Out = Math.Max(0, (int.TryParse(clip.Out, out var o) ? o : 0) + trimRight).ToString();
            SetTime(clip, clip.BeginTime + trimLeft, clip.EndTime + trimRight);
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Moves an audio clip to a track and time, trimmed by the given edges.
        /// </summary>
        public CommandModel MoveTrimAudio(AddClipContent clip, int beginTime, int trimLeft, int trimRight)
        {
            // The delete command is built before Remove, so it still carries the old place. The
            // clip then goes back onto clip.TrackID as it stands, at beginTime, with its trimmed
            // length kept.
            var command = Cmd(EngineAction.DeleteClip, clip);
            Remove(clip);
            command.Combine(TrimAudio(clip, trimLeft, trimRight));
            SetTime(clip, beginTime, beginTime + Duration(clip) - 1);
            command.Combine(AddAudio(clip));
            return command;
        }

        public CommandModel UpdateBeginEndTime(AddClipContent clip, int beginTime, int endTime)
        {
            SetTime(clip, beginTime, endTime);
            var track = FindTrack(clip.TrackID);
            if (track != null)
            {
                // Re-sorting matters because the new begin may pass a neighbour, which changes the
                // Index numbers.
                Reindex(track);
            }
            return Cmd(EngineAction.UpdateClip, clip);
        }
        #endregion

        #region Speed
        /// <summary>
        /// A speed fits when the new length keeps the minimum and does not run into the next clip.
        /// </summary>
        public bool CheckUseSpeed(AddClipContent clip, double speed)
        {
            if (speed <= 0)
            {
                return false;
            }
            // The new length is Duration × current speed ÷ new speed. A 100-frame clip at speed 1
            // becomes 50 frames at speed 2, or 200 frames at speed 0.5, and that span must not
            // overlap any non-transition content except the clip itself.
            int length = (int)Math.Round(Duration(clip) * ClipHelper.GetSpeed(clip.Resource) / speed);
            return length >= TimeConverter.GetMinFPS() && IsFree(clip.TrackID, clip.BeginTime, clip.BeginTime + length - 1, clip.ID);
        }

        /// <summary>
        /// Clips a speed change moves: the next clips of the track shift by the length change.
        /// </summary>
        public List<AudioOperEntity> FinAudioOperBySpeed(AddClipContent clip, double speed, int speedLength)
        {
            // Only clips that begin after this one shift. When the length does not change, the
            // list is empty.
            int change = speedLength - Duration(clip);
            // ClipContent carries the audio clip itself (the caller reads it as AddClipContent).
            return Contents(clip.TrackID).Where(c => c.ID != clip.ID && c.BeginTime > clip.BeginTime && change != 0)
                .Select(c => new AudioOperEntity { Action = AudioOperAction.Move, ClipContent = (dynamic)c, Change = change, BeginTime = c.BeginTime + change, EndTime = c.EndTime + change }).ToList();
        }

        public CommandModel SpeedAudio(AddClipContent clip, int speedLength, double speed, double srcSpeed, bool reverse)
        {
            // In is rescaled by srcSpeed ÷ speed. In 40 going from speed 1 to 2 becomes 20, and
            // Out becomes 20 + speedLength − 1. Invalid speeds leave In unscaled.
            double scale = srcSpeed <= 0 || speed <= 0 ? 1 : srcSpeed / speed;
            int inFrame = (int)Math.Round((int.TryParse(clip.In, out var i) ? i : 0) * scale);
            clip.In = inFrame.ToString();
            clip.Out = (inFrame + speedLength - 1).ToString();
            clip.Resource = ClipHelper.BuildResource(clip.Resource, speed, reverse);
            SetTime(clip, clip.BeginTime, clip.BeginTime + speedLength - 1);
            return Cmd(EngineAction.UpdateClip, clip);
        }
        #endregion

        #region Volume
        public void GetAudioEffect(List<AddFilterContent> effects, out int fadeIn, out int fadeOut, out double volume)
        {
            // The list is wrapped in a throwaway clip so GetAudio can read its Volume filter. With
            // no filter, the fades are 0 and the gain reads "1". An unparsable gain also gives 1.
            var holder = new AddClipContent { EffectIds = effects ?? new List<AddFilterContent>() };
            var audio = ClipFilters.GetAudio(holder);
            fadeIn = audio.FadeIn;
            fadeOut = audio.FadeOut;
            volume = double.TryParse(audio.VolumeGain, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 1;
        }

        public CommandModel UpdateAudioEffects(AddClipContent clip, int fadeIn, int fadeOut, double volume)
        {
            // The gain is written with the invariant culture, matching the invariant parse in
            // GetAudioEffect. SetAudio creates the Volume filter when it is missing.
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetAudio(clip, fadeIn, fadeOut, volume.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sends the clip's volume filter again; with fitLength the fades are cut to the clip length.
        /// </summary>
        public CommandModel UpdateAudioEffects(AddClipContent clip, bool fitLength)
        {
            // With fitLength, a fade in of 80 on a 50-frame clip is cut to 50. The gain string is
            // passed on exactly as stored.
            var audio = ClipFilters.GetAudio(clip);
            int length = Duration(clip);
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetAudio(clip, fitLength ? Math.Min(audio.FadeIn, length) : audio.FadeIn, fitLength ? Math.Min(audio.FadeOut, length) : audio.FadeOut, audio.VolumeGain));
        }

        public CommandModel ChangeAudioProperties(AddClipContent clip, double volume, int fadeIn, int fadeOut)
        {
            // The arguments are passed on in UpdateAudioEffects' order: fades first, then volume.
            return UpdateAudioEffects(clip, fadeIn, fadeOut, volume);
        }
        #endregion
    }
}
