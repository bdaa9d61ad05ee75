/*
 * Deletes several text clips as one undoable step, with one basic delete command per clip. The
 * clips are sorted by Index at construction. Execute deletes from the highest Index to the lowest,
 * and UnExecute restores from the lowest to the highest, so undo is the exact reverse.
 * AfterExecuteCmd notifies in the same order as the direction just run, and both directions record
 * the seek frame of the lowest-Index clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    internal class TextDeleteCommand : BaseCommand
    {
        private List<AddClipContent> _lstClipContent;
        private List<BasicDeleteTextCommand> _lstCommand;
        private int _seekFrame;
        /// <summary>
        /// Set by Execute and UnExecute from the lowest-Index sub-command, and 0 until either has
        /// run.
        /// </summary>
        public int SeekFrame => _seekFrame;

        public TextDeleteCommand(List<AddClipContent> lstClipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            // Sorting by Index fixes the order that Execute reverses and UnExecute follows.
            // Example: Indexes 5, 2, 7 become 2, 5, 7, and Execute deletes 7, then 5, then 2.
            _lstClipContent = lstClipContent.OrderBy(t => t.Index).ToList();
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                for (int i = _lstCommand.Count - 1; i >= 0; i--)
                {
                    _lstCommand[i].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (var deleteText in _lstCommand)
                {
                    deleteText.AfterExecuteCmd();
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            for (int i = _lstCommand.Count - 1; i >= 0; i--)
            {
                var item = _lstCommand[i];
                var model = item.Execute();
                stCmd.Combine(model);
                // i reaches 0 last, so the seek frame comes from the lowest-Index clip after all
                // the other deletes have run.
                if (i == 0)
                {
                    _seekFrame = item.SeekFrame;
                }
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            for (int i = 0; i < _lstCommand.Count; i++)
            {
                var item = _lstCommand[i];
                var model = item.UnExecute();
                stCmd.Combine(model);
                // On undo i == 0 comes first, so the first restored clip, again the lowest Index,
                // gives the seek frame.
                if (i == 0)
                {
                    _seekFrame = item.SeekFrame;
                }
            }
            return stCmd;
        }

        private void InitCommand()
        {
            _lstCommand = new List<BasicDeleteTextCommand>();
            foreach (var item in _lstClipContent)
            {
                _lstCommand.Add(new BasicDeleteTextCommand(item, AfterExecCmd));
            }
        }
    }
}
