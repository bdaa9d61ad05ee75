/*
 * Static factories that check an audio request and return the matching command. They return null
 * when the clip or material is null or when the matching check in Unitity rejects the request, so
 * callers must treat null as nothing to do. The Unitity checks also turn raw input into the values
 * each command needs, such as adjusted times, a possibly shortened duration, or source and target
 * speed values kept for undo. Only the returned command changes the project, once it is executed.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    public class AudioOper
    {
        public static AudioAddCommand AudioAdd(MaterialModel stMaterial, int startTime, ref int duration, Action<ProjectOperEntity> afterExecCmd = null)
        {
            if (stMaterial == null)
            {
                return null;
            }

            // duration starts as the material's full frame length. It is passed by ref so
            // AudioCanAdd can change it, and the caller sees the final value even when null is
            // returned.
            duration = stMaterial.FpsLength;

            if (stMaterial == null || !Unitity.AudioCanAdd(startTime, ref duration))
            {
                return null;
            }

            return new AudioAddCommand(stMaterial, startTime, duration, afterExecCmd);
        }

        public static IExecuteCommand AudioTrim(AudioClipContent audioClipContent,
            int leftChanged,
            int rightChanged,
            bool isSplit,
            Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }

            int beginAdjust, endAdjust;
            // Turns the left and right edge changes into begin and end adjustments for the
            // command. A false result means the trim is not allowed.
            if(!Unitity.AudioCanTrim(audioClipContent, leftChanged, rightChanged, out beginAdjust, out endAdjust))
            {
                return null;
            }

            return new AudioTrimCommand(audioClipContent, beginAdjust, endAdjust, isSplit, afterExecCmd);

        }

        public static SplitAudioCommand AudioSplit(AudioClipContent audioClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            // splitTime is passed through unchecked; only the clip must be non-null.
            return new SplitAudioCommand(audioClipContent, splitTime, afterExecCmd);
        }

        public static IExecuteCommand AudioMove(AudioClipContent audioClipContent, int beginTime, Action<ProjectOperEntity> afterExecCmd)
        {
            int adjustBegin, adjustEnd;
            // AudioCanMove yields the adjusted begin and end, and the command receives those
            // instead of the requested begin time.
            if (!Unitity.AudioCanMove(audioClipContent, beginTime, out adjustBegin, out adjustEnd))
            {
                return null;
            }
            return new AudioMoveCommand(audioClipContent, adjustBegin, adjustEnd, afterExecCmd);
        }

        /// <summary>
        /// 编辑音频属性
        /// </summary>
        /// <param name="audioClipContent"></param>
        /// <param name="srcEditProperties"></param>
        /// <param name="desEditProperties"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand AudioEdit(AudioClipContent audioClipContent,
            AudioEditPropertiesModel srcEditProperties, AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }
            // Both property models are passed through as given; only the clip is required.
            return new AudioEditCommand(audioClipContent, srcEditProperties, desEditProperties, afterExecCmd);
        }

        public static IExecuteCommand SetAudioSpeedReverse(AudioClipContent audioClipContent, double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd)
        {
            if (audioClipContent == null)
            {
                return null;
            }

            double srcSpeed, srcRealSpeedValue, realSpeedValue;
            int srcSpeedLength, speedLength;
            // Besides the yes/no answer, CanAudioSpeed returns the clip's current speed, real
            // speed value and length for undo, plus the new length and real speed value for redo.
            if(! Unitity.CanAudioSpeed(audioClipContent, speed, out srcSpeed, out srcRealSpeedValue, out srcSpeedLength, out speedLength, out realSpeedValue))
            {
                return null;
            }

            // The reverse flag is passed as given. The command reads the clip's current reverse
            // state itself.
            return new AudioSpeedCommand(audioClipContent,
                speed,
                srcSpeed, srcRealSpeedValue, srcSpeedLength,
                speedLength, realSpeedValue,
                reverse,
                afterExecCmd);
        }
    }
}
