/*
 * Deletes a list of track motions as one undoable step by wrapping each filter content in a
 * BasicTrackMotionDeleteCommand built in the constructor. Execute, UnExecute and AfterExecuteCmd
 * are forwarded to every child in list order, and the children's command models are merged.
 * AfterCPPCmd is not forwarded. Every child uses the same callback, so one event is sent per
 * motion.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class DeleteTrackMotionCommand : BaseCommand {
        private readonly List<AddFilterContent> _lstFilterContents;
        private List<BasicTrackMotionDeleteCommand> _lstCommand;

        public DeleteTrackMotionCommand(List<AddFilterContent> lstFilterContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd) {
            _lstFilterContents = lstFilterContents;
            InitCommand();
        }

        public override void AfterExecuteCmd() {
            foreach (var basicTrackMotionDeleteCommand in _lstCommand) {
                basicTrackMotionDeleteCommand.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            CommandModel result = new CommandModel();
            foreach (var motionDeleteCommand in _lstCommand) {
                var commandModel = motionDeleteCommand.Execute();
                result.Combine(commandModel);
            }
            return result;
        }

        public override CommandModel UnExecute() {
            CommandModel result = new CommandModel();
            // Undo restores the motions in the same order in which they were deleted.
            foreach (var motionDeleteCommand in _lstCommand) {
                var commandModel = motionDeleteCommand.UnExecute();
                result.Combine(commandModel);
            }
            return result;
        }

        /// <summary>
        /// Called from the constructor after the list is stored; a null list throws, and an empty
        /// one gives a command that runs no children.
        /// </summary>
        private void InitCommand() {
            _lstCommand = new List<BasicTrackMotionDeleteCommand>();
            foreach (var filterContent in _lstFilterContents) {
                _lstCommand.Add(new BasicTrackMotionDeleteCommand(filterContent, AfterExecCmd));
            }
        }
    }
}
