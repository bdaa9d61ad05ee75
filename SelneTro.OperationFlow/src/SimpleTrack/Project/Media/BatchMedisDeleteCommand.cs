/*
 * Deletes several clips as one undoable step by wrapping one MedisDeleteCommand per clip. The
 * constructor sorts the clips by Index and builds the child commands once. Execute runs them from
 * highest Index down, and UnExecute runs them from lowest up, so undo replays the deletes in exact
 * reverse. After either pass, the track's transition relation indexes are updated once, every
 * video transition is recomputed, and that command is appended to the combined result.
 * AfterExecuteCmd must follow Execute or UnExecute, because it reads the recorded run type to pick
 * the notification order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    public class BatchMedisDeleteCommand : BaseCommand
    {
        private List<AddClipContent> _lstClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private List<MedisDeleteCommand> _lstCommand;
        /// <summary>
        /// Holds "Execute" or "UnExecute" for the last run. It is null before any run, and
        /// AfterExecuteCmd treats that like UnExecute.
        /// </summary>
        private string _executeType;

        public BatchMedisDeleteCommand(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _lstClipContent = lstClipContent;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        private void InitCommand()
        {
            RefreshProject();
            // Example: clips with Index 5, 2, 8 become 2, 5, 8 here, so Execute deletes 8, 5, 2
            // and UnExecute restores 2, 5, 8.
            _lstClipContent = _lstClipContent.OrderBy(t => t.Index).ToList();
            _lstCommand = new List<MedisDeleteCommand>();
            foreach (var item in _lstClipContent)
            {
                _lstCommand.Add(new MedisDeleteCommand(item, _afterExecCmd));
            }
        }

        public override void AfterExecuteCmd()
        {
            // Notifications follow the order the children ran in: reversed after Execute, forward
            // otherwise.
            if (_executeType == "Execute")
            {
                for (int i = _lstCommand.Count - 1; i >= 0; i--)
                {
                    _lstCommand[i].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (var item in _lstCommand)
                {
                    item.AfterExecuteCmd();
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in _lstCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            for (int i = _lstCommand.Count - 1; i >= 0; i--)
            {
                CommandModel stCmdExecute = _lstCommand[i].Execute();
                stCmd.Combine(stCmdExecute);
            }
            // This runs once after all children rather than once per clip, and its transition
            // commands are combined after all the child deletes.
            UpdateTransitionRelationIndex();
            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            for (int i = 0; i < _lstCommand.Count; i++)
            {
                CommandModel stCmdUnExecute = _lstCommand[i].UnExecute();
                stCmd.Combine(stCmdUnExecute);
            }
            UpdateTransitionRelationIndex();
            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        private void UpdateTransitionRelationIndex()
        {
            using (var logic = new TrackLogic())
            {
                logic.UpdateTransitionRelationIndex();
            }
        }

        private CommandModel UpdateAllVideoTransition()
        {
            using (var logic = new TransitionLogic())
            {
                return logic.UpdateAllVideoTransition();
            }
        }
    }
}
