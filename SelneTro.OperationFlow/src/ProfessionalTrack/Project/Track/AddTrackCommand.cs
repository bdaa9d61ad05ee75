/*
 * Adds a media or audio track through TrackLogic on Execute, removes it on UnExecute, and then
 * reports the result as a show or hide track-panel event. Only the first Execute asks TrackLogic
 * to create a track; it keeps the returned TrackContent, and any later Execute (redo) adds that
 * same object again, so undo and redo always act on one track. The isAudio flag fixed at
 * construction picks the TrackLogic method pair for both directions. AfterExecuteCmd has to run
 * after Execute or UnExecute, because it reads CurrentCmdExecuteType and the stored content.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    public class AddTrackCommand : BaseCommand
    {
        private int trackLevel;
        private TrackContent _trackContent;
        /// <summary>
        /// Holds the last event built by AfterExecuteCmd. It stays null until that method has run
        /// once.
        /// </summary>
        public ProfessionalTrackEventEntity ProjectOper => _projectOper;
        private ProfessionalTrackEventEntity _projectOper;
        private bool _isAudio = false;
        private bool _isLocked;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AddTrackCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isAudio = false, bool isLocked = false)
            : base(afterExecCmd)
        {
            _isAudio = isAudio;
            _isLocked = isLocked;
        }

        public override void AfterExecuteCmd()
        {
            // Undo produces HiddeTrackPanel and execute produces ShowTrackPanel. Both carry the
            // same TrackContent instance.
            _projectOper = new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.HiddeTrackPanel : ProfessionalTrackEventType.ShowTrackPanel,
                EventData = _trackContent,
            };

            // In a batch update the event is still built and exposed through ProjectOper, but the
            // callback is not invoked.
            if (!IsBatchUpdate)
            {
                AfterExecCmd?.Invoke( _projectOper);
            }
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
            Add(stCmd);
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            return stCmd;

        }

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
                // Only the first run creates the track. The lock flag and level are set then, and
                // a redo adds the stored object back with the state it already has.
                if (_trackContent == null)
                {
                    _trackContent = bl.Add();
                    _trackContent.IsLocked = _isLocked;
                    trackLevel = _trackContent.Level;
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
                // Deletes the exact object kept from Execute, so undo removes the track that was
                // added.
                bl.Delete(_trackContent);
            }
        }

        private void AddAudioTrack(CommandModel stCmd)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                if (_trackContent == null)
                {
                    _trackContent = bl.AddAudioTrack();
                    // If TrackLogic returns no audio track, nothing is stored and the lock flag
                    // and level are skipped. A later Execute will then try creation again.
                    if (_trackContent == null) { return; }
                    _trackContent.IsLocked = _isLocked;
                    trackLevel = _trackContent.Level;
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
