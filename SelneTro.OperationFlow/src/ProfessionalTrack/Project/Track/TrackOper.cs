/*
 * Static factory for track commands. Each method returns an IExecuteCommand for the caller to run,
 * or null when the request does not apply, so callers must check for null. The two delete methods
 * consult a short-lived TrackLogic before building a command, while the add and lock methods build
 * one directly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    public class TrackOper
    {
        public static IExecuteCommand AddMediaTrack(Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            return new AddTrackCommand(afterExecCmd, false, false);
        }

        public static IExecuteCommand AddAudioTrack(Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            return new AddAudioTrackCommand(afterExecCmd, false);
        }

        public static IExecuteCommand DeleteEmptyTrack(string[] selectedTrackItemsIds, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // The TrackLogic is used only for the CanDeleteEmptyTrack check and is disposed before
            // the command is created.
            using (var pro = new TrackLogic())
            {
                if (!pro.CanDeleteEmptyTrack())
                {
                    return null;
                }
            }
            // The selected IDs are passed through unchanged; nothing here checks them.
            return new TrackDeleteEmptyCommand(selectedTrackItemsIds,afterExecCmd);
        }

        /// <summary>
        /// 删除所选轨道
        /// </summary>
        public static IExecuteCommand DeleteSelectedTrack(string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var pro = new TrackLogic())
            {
                bool isAudio = false;
                // The ID is looked up among audio tracks first and then among video tracks. An ID
                // found in neither list returns null, and no command is created.
                if (pro.GetAllAudioTrack().Any(t => t.ID == trackId))
                {
                    isAudio = true;
                }

                var isVideoTrack = pro.GetAllVideoTrack().Any(t => t.ID == trackId);
                if (!isAudio && !isVideoTrack)
                {
                    return null;
                }
                // isAudio is true only when the ID was found among audio tracks; a match only
                // among video tracks passes false.
                return new DeleteSelectedTrackCommand(trackId, afterExecCmd, isAudio);
            }
        }

        /// <summary>
        /// 锁定/解锁 轨道
        /// </summary>
        public static IExecuteCommand LockTrack(int currentFrameIndex, string trackId, bool isLocked, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // No lookup is made here; the frame index, track ID and lock state are handed on as
            // given.
            return new LockTrackCommand(currentFrameIndex, trackId, isLocked, afterExecCmd);
        }
    }
}
