/*
 * Works the opposite way to AddTrackCommand: Execute deletes the given track through TrackLogic
 * and UnExecute adds it back, with the isAudio flag choosing the media or audio method pair. The
 * TrackContent passed in is kept and reused, so undo restores the same object that was removed.
 * AfterExecuteCmd sends HiddeTrackPanel after a delete and ShowTrackPanel after an undo. Unlike
 * AddTrackCommand, it invokes the callback without checking for a batch update.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    internal class DeleteEmptyTrackCommand : BaseCommand
    {
        /// <summary>
        /// Not readonly because the add paths replace it when it is null, storing a newly created
        /// track instead.
        /// </summary>
        private TrackContent _trackContent;
        private readonly bool _isAudio;
        public DeleteEmptyTrackCommand(TrackContent trackContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isAudio = false)
            : base(afterExecCmd)
        {
            _trackContent = trackContent;
            _isAudio = isAudio;
        }

        public override void AfterExecuteCmd()
        {
            // The event mapping is the reverse of AddTrackCommand: executing the delete hides the
            // panel and undoing it shows the panel.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.ShowTrackPanel : ProfessionalTrackEventType.HiddeTrackPanel,
                EventData = _trackContent,
            });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {

            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            Add(stCmd);
            return stCmd;

        }

        /// <summary>
        /// Here Add runs only on undo, putting back the track that Delete removed.
        /// </summary>
        private void Add(CommandModel stCmd)
        {
            if (!_isAudio)
            {
                AddMediaTrack(stCmd);
            }
            else
            {
                AddAudioTrack(stCmd);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            if (!_isAudio)
            {
                DeleteMediaTrack(stCmd);
            }
            else
            {
                DeleteAudioTrack(stCmd);
            }
        }

        private void AddMediaTrack(CommandModel stCmd)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                // If the command was built with null content, undo creates a new track and stores
                // it, and a later Execute then deletes that new track.
                if (_trackContent == null)
                {
                    _trackContent = bl.Add();
                }
                else
                {
                    bl.Add(_trackContent);
                }
            }

        }

        private void DeleteMediaTrack(CommandModel stCmd)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                bl.Delete(_trackContent);
            }
        }

        private void AddAudioTrack(CommandModel stCmd)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                if (_trackContent == null)
                {
                    // Same fallback as the media path: a null stored content makes undo create a
                    // new audio track and keep the returned object.
                    _trackContent = bl.AddAudioTrack();
                }
                else
                {
                    bl.AddAudioTrack(_trackContent);
                }
            }

        }

        private void DeleteAudioTrack(CommandModel stCmd)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                bl.DeleteAudioTrack(_trackContent);
            }
        }
    }
}
