/*
 * Deletes a list of track effects as one undoable step. Each effect is wrapped in a
 * BasicTrackEffectDeleteCommand when the command is built. Execute and UnExecute run the children
 * in list order and merge the command models they return. AfterExecuteCmd lets each child report
 * its own add or delete event through the shared callback.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class DeleteTrackEffectCommand : BaseCommand
    {
        private readonly List<AddFilterContent> _lstFilterContents;

        private List<BasicTrackEffectDeleteCommand> _lstCommand;

        public DeleteTrackEffectCommand(List<AddFilterContent> lstFilterContents, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {     
            _lstFilterContents = lstFilterContents;
            // The children are created once; an empty list yields empty command models and no
            // events.
            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            foreach (var trackEffectDeleteCommand in _lstCommand)
            {
                trackEffectDeleteCommand.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            foreach (var command in _lstCommand)
            {
                CommandModel commandModel = command.Execute();
                cmd.Combine(commandModel);
            }

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            foreach (var command in _lstCommand)
            {
                CommandModel commandModel = command.UnExecute();
                // Undo restores the effects in the same order in which they were deleted.
                cmd.Combine(commandModel); 
            }

            return cmd;
        }

        /// <summary>
        /// 初始化多片段删除命令
        /// </summary>
        private void InitCommand()
        {
            _lstCommand = new List<BasicTrackEffectDeleteCommand>();
            foreach (var filterContent in _lstFilterContents)
            {
                // Each child gets this command's callback, so events are raised per effect rather
                // than once for the group.
                _lstCommand.Add(new BasicTrackEffectDeleteCommand(filterContent, AfterExecCmd));
            }
        }

    }
}
