/*
 * Wraps an AddTrackCommand built in audio mode and hands Execute, UnExecute and the post-execution
 * notification to it. Each direction first records its own execute type, then merges the inner
 * CommandModel into a new one with Combine(…, true), so the caller gets a result owned by the
 * wrapper. AfterCPPCmd does nothing.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    internal class AddAudioTrackCommand : BaseCommand
    {
        private AddTrackCommand _addTrackCommand;

        public AddAudioTrackCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isLocked = false)
            : base(afterExecCmd)
        {
            InitCommand(isLocked);
        }

        public override void AfterExecuteCmd()
        {
            // The inner command set its own CurrentCmdExecuteType in Execute or UnExecute, so that
            // value, not the wrapper's, decides which panel event is sent.
            _addTrackCommand.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = new CommandModel();
            var cmdResult = _addTrackCommand.Execute();
            result.Combine(cmdResult, true);
            return result;
        }


        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = new CommandModel();
            var cmdResult = _addTrackCommand.UnExecute();
            result.Combine(cmdResult, true);
            return result;
        }

        private void InitCommand(bool isLocked = false)
        {
            // Passing true as isAudio sends the inner command down the audio-track add and delete
            // paths, and it shares this command's callback.
            _addTrackCommand = new AddTrackCommand(AfterExecCmd, true, isLocked);
        }
    }
}
