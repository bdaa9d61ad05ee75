/*
 * Deletes several main-track clips as one undoable step. The clips are sorted by begin time, and
 * one relational delete command is built for each. A single UpdateByDeleteClipCommand receives the
 * whole sorted list, the transitions, the slice flag and the attach IDs. Execute runs the deletes
 * from the latest clip to the earliest, then the update. UnExecute undoes the update first, then
 * restores the clips earliest first.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    public class MainTrackBatchDeleteCommand : BaseCommand
    {
        private readonly List<Models.JsonModels.AddClipContent> _lstClipContent;
        private readonly List<Models.JsonModels.TransitionContent> _lstDeleteTransitionContents;
        private List<BaseCommand> _lstDeleteCommand;
        private ClipRelational.UpdateByDeleteClipCommand _updateByDeleteClipCommand;
        private bool _sliceRelational;
        private List<string> _deleteAttachIds;
        public MainTrackBatchDeleteCommand(List<Models.JsonModels.AddClipContent> lstClipContent,
            List<Models.JsonModels.TransitionContent> lstDeleteTransitionContents,
            bool sliceRelational, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd, List<string> deleteAttachIds)
           : base(afterExecCmd)
        {
            // Sorting by begin time makes the reverse loop in Execute delete the latest clip
            // first. The same sorted list is handed to UpdateByDeleteClipCommand.
            _lstClipContent = lstClipContent.OrderBy(t => t.BeginTime).ToList();
            _lstDeleteTransitionContents = lstDeleteTransitionContents;
            _sliceRelational = sliceRelational;
            _deleteAttachIds = deleteAttachIds;
            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            // Child commands are notified in creation order, then the update command.
            _lstDeleteCommand?.ForEach(t => t.AfterExecuteCmd());
            _updateByDeleteClipCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(String msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            for (int i = _lstDeleteCommand.Count - 1; i >= 0; i--)
            {
                var cmd = _lstDeleteCommand[i];
                stCmd.Combine(cmd.Execute(), cmd.SendToCpp);
            }
            // Calls the Combine extension in static form; the update's result is added after all
            // the deletes.
            CommandModelExtension.Combine(stCmd, _updateByDeleteClipCommand.Execute(), _updateByDeleteClipCommand.SendToCpp);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            // Undoes the update before restoring clips, the reverse of Execute.
            CommandModelExtension.Combine(stCmd, _updateByDeleteClipCommand.UnExecute(), _updateByDeleteClipCommand.SendToCpp);
            foreach (var cmd in _lstDeleteCommand)
            {
                stCmd.Combine(cmd.UnExecute(), cmd.SendToCpp);
            }
            return stCmd;
        }

        private void InitCommand()
        {
            _lstDeleteCommand = new List<BaseCommand>();
            DeleteMainClip();
            // Built after the per-clip deletes and given the same sorted clip list.
            _updateByDeleteClipCommand = new ClipRelational.UpdateByDeleteClipCommand(_lstClipContent, _lstDeleteTransitionContents, _sliceRelational, AfterExecCmd, _deleteAttachIds);
        }

        private void DeleteMainClip()
        {
            foreach (var item in _lstClipContent)
            {
                _lstDeleteCommand.Add(new ClipRelational.DeleteRelationalCommand(item, _sliceRelational, AfterExecCmd, _deleteAttachIds));
            }
        }
    }
}
