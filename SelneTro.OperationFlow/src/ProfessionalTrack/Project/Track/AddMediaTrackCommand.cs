/*
 * Wraps an AddTrackCommand built in media mode and hands Execute, UnExecute and the post-execution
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
    internal class AddMediaTrackCommand : BaseCommand
    {

        private AddTrackCommand _addTrackCommand;

        public AddMediaTrackCommand(Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isLocked = false)
            : base(afterExecCmd)
        {
            InitCommand(isLocked);
        }

        public override void AfterExecuteCmd()
        {
            // The inner command's own execute type, set when it ran, chooses the show or hide
            // panel event.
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
            // Passing false as isAudio sends the inner command down the media-track add and delete
            // paths, and it shares this command's callback.
            _addTrackCommand = new AddTrackCommand(AfterExecCmd, false, isLocked);
        }
    }
}
