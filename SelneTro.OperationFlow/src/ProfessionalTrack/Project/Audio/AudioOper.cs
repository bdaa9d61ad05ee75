/*
 * Static entry points for audio edits. Each method finds the clip through AudioLogic, checks the
 * request with a Unitity helper, and returns a ready command, or null when the clip is missing or
 * the edit is not allowed; callers must treat null as nothing to do. The helpers may adjust the
 * request, such as the destination track, time or trim amounts, and the command is built from the
 * adjusted values. The three speed and reverse entry points all end in one private overload.
 */
using SelneTro.Bll;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    public class AudioOper
    {
        /// <summary>
        /// The check uses the summed FpsLength of all materials. The command gets the original
        /// startTime but the track ID chosen by the helper, which may differ from trackId.
        /// </summary>
        public static BatchAudioAddCommand BatchAudioAdd(List<MaterialModel> material,
            int startTime, string trackId, string[] selectedAudioIds, bool dragAdd, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            string dementionNewTrackId;
            int desiredStartTime;
            var result = Unitity.CalcAudioClipAddDuration(startTime, material.Sum(t => t.FpsLength), trackId, selectedAudioIds, dragAdd, out dementionNewTrackId, out desiredStartTime);
            if (!result)
                return null;
            return new BatchAudioAddCommand(material, startTime, dementionNewTrackId, afterExecCmd);
        }

        /// <summary>
        /// Returns null for a null or empty list. The first entry's paste track and begin time are
        /// used to check the combined Duration of every entry.
        /// </summary>
        public static BaseCommand AudioCopyPaste(List<CopyPasteAudio> pasteContents, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            if (pasteContents == null || pasteContents.Count <= 0)
                return null;
            //判断时长是否符合条件
            var entity = pasteContents.First();
            var newTrackId = entity.PasteTrackId;
 
            // Passes no selected clips and dragAdd false. newTrackId is both input and output, so
            // it may come back as another track.
            var result = Unitity.CalcAudioClipAddDuration(entity.PasteBeginTime, pasteContents.Sum(t => t.Duration), newTrackId, new string[0], false, out newTrackId, out _);

            if (!result)
                return null;

            // Only the first entry gets the adjusted track, and this is written before the command
            // is built from the list.
            entity.PasteTrackId = newTrackId;
            return new AudioCopyPasteCommand(pasteContents, afterExecCmd);
        }

        /// <summary>
        /// Returns null when the clip is null or AudioLogic can no longer find it on its track;
        /// AudioLogic is disposed before the command is created.
        /// </summary>
        public static AudioEditCommand AudioEdit(AddClipContent audioClipContent,
            AudioEditPropertiesModel srcEditProperties, AudioEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            using (var audioLogic = new AudioLogic())
            {
                if (audioClipContent == null
                    || audioLogic.FindClip(audioClipContent.ID, audioClipContent.TrackID) == null)
                    return null;
            }

            return new AudioEditCommand(audioClipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        /// <summary>
        /// AudioCanTrim may change the requested amounts, and the command receives the adjusted
        /// ones; isSplit is false for a user trim.
        /// </summary>
        public static IExecuteCommand AudioTrim(string id, string trackId, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;
            int newLeftChanged;
            int newRightChanged;
            var result = Unitity.AudioCanTrim(clip, leftChanged, rightChanged, out newLeftChanged, out newRightChanged);
            if (!result)
                return null;
            return new AudioTrimCommand(clip, newLeftChanged, newRightChanged, false, afterExecCmd);
        }

        /// <summary>
        /// CalcAudioClipMove may change the destination time and track (desTrackId is reused as its
        /// output) and give trim amounts so the clip fits; all of these go to AudioMoveCommand.
        /// </summary>
        public static IExecuteCommand AudioMove(string id, string trackId, int destTime,
            string desTrackId, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;

            int newDestTime, trimLeft, trimRight;
            var result = Unitity.CalcAudioClipMove(clip, destTime, trackId, desTrackId, out newDestTime, out desTrackId, out trimLeft, out trimRight);
            if (!result)
                return null;

            return new AudioMoveCommand(clip, desTrackId, newDestTime, trimLeft, trimRight, afterExecCmd);
        }

        /// <summary>
        /// Returns null if CheckClipCanSplit rejects the split time for this clip and its resource.
        /// </summary>
        public static SplitAudioCommand AudioSplit(string id, string trackId, int splitTime, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;

            if (!Unitity.CheckClipCanSplit(clip, splitTime, clip.Resource))
                return null;

            return new SplitAudioCommand(clip, splitTime, afterExecCmd);
        }

        public static IExecuteCommand SetAudioSpeedReverse(string id, string trackId, double speed, bool reverse, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;

            return SetAudioSpeedReverse(clip, speed, reverse, afterExecCmd);
        }


        /// <summary>
        /// CanAudioSpeed returns both the clip's current speed values and the new ones; the command
        /// gets both sets so it can restore them on undo.
        /// </summary>
        static IExecuteCommand SetAudioSpeedReverse(AddClipContent clipContent, double speed, bool reverse, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            if (clipContent == null)
                return null;

            double realSpeedValue, srcRealSpeedValue;
            int speedLength, srcSpeedLength;
            double srcSpeed;

            var result = Unitity.CanAudioSpeed(clipContent, speed, out srcSpeed, out srcRealSpeedValue,
                out srcSpeedLength,out speedLength,out realSpeedValue);
            if (!result)
                return null;

            return new AudioSpeedCommand(clipContent, speed, srcSpeed, srcRealSpeedValue, srcSpeedLength, speedLength, realSpeedValue, reverse, afterExecCmd);
        }

        /// <summary>
        /// Changes only the speed; the clip's current reverse flag from its resource is kept.
        /// </summary>
        public static IExecuteCommand SetAudioSpeed(string id, string trackId, double speed, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;

            var reverse = ClipHelper.GetIsReverse(clip.Resource);
            return SetAudioSpeedReverse(clip, speed, reverse, afterExecCmd);
        }

        /// <summary>
        /// Keeps the current speed and flips the reverse flag.
        /// </summary>
        public static IExecuteCommand SetAudioReverse(string id, string trackId, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (var audioLogic = new AudioLogic())
                clip = audioLogic.FindClip(id, trackId);
            if (clip == null)
                return null;

            var speed = ClipHelper.GetSpeed(clip.Resource);
            var reverse = !ClipHelper.GetIsReverse(clip.Resource);
            return SetAudioSpeedReverse(clip, speed, reverse, afterExecCmd);
        }
    }
}
