/*
 * Groups child commands into one undoable step. Execute, UnExecute and AfterExecuteCmd each walk
 * _commands in list order, and the two execute methods merge the results into a new CommandModel.
 * The constructor only stores the copy-paste list and leaves _commands empty, so with nothing
 * added both execute methods return an empty CommandModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.Model.PropertyEditModel.Video;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Video
{
    public class VideoCopyPasteCommand : BaseCommand
    {
        private List<CopyPasteVideo> _copyPastes;
        /// <summary>
        /// Public and filled by callers; undo runs the children in this same order, not in reverse.
        /// </summary>
        public List<BaseCommand> _commands = new List<BaseCommand>();
        public VideoCopyPasteCommand(List<CopyPasteVideo> copyPastes, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _copyPastes = copyPastes;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Forwards the notification to each child in order; the group raises no event of its
            // own.
            _commands.ForEach(t => t.AfterExecuteCmd());
        }
        

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();

            _commands.ForEach(t =>
            {
                cmd.Combine(t.Execute(), true);
            });

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();

            _commands.ForEach(t =>
            {
                cmd.Combine(t.UnExecute(), true);
            });
            return cmd;
        }
    }
}
