/*
 * Deletes a list of track filters as one undoable step by wrapping each filter in a
 * BasicTrackFilterDeleteCommand. Execute and UnExecute run the children in list order and merge
 * their results. AfterExecuteCmd lets every child send its own event through the shared callback.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 轨道 特效 删除命令
    /// </summary>
    public class DeleteTrackFilterCommand : BaseCommand
    {
        /// <summary>
        /// Read once by InitCommand, so the child commands are fixed at construction.
        /// </summary>
        private readonly List<AddFilterContent> _lstFilterContents;

        private List<BasicTrackFilterDeleteCommand> _lstCommand;


        public DeleteTrackFilterCommand(List<AddFilterContent> lstFilterContents, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _lstFilterContents = lstFilterContents;
            InitCommand();
        }

        /// <summary>
        /// Each child chooses its event from its own last action, so undo and redo each produce one
        /// event per filter.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            foreach (var command in _lstCommand)
            {
                command.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// The message is not passed on to the children.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();
            foreach (var command in _lstCommand)
            {
                var result = command.Execute();
                commandModel.Combine(result);
            }
            return commandModel;
        }

        /// <summary>
        /// Restores the filters in the same order they were deleted; an empty list yields an empty
        /// CommandModel.
        /// </summary>
        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();
            foreach (var command in _lstCommand)
            {
                var result = command.UnExecute();
                commandModel.Combine(result);
            }
            return commandModel;
        }

        private void InitCommand()
        {
            this._lstCommand = new List<BasicTrackFilterDeleteCommand>();
            foreach (var filterContent in _lstFilterContents)
            {
                // Passes the callback on so each child can report through it.
                this._lstCommand.Add(new BasicTrackFilterDeleteCommand(filterContent, this.AfterExecCmd));
            }
        }
    }

}
