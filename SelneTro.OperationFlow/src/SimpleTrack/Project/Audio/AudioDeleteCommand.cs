/*
 * Deletes several audio clips as one undoable step by wrapping one DeleteAudioCommand per clip.
 * Clips are sorted by ClipData.Index at construction. Execute walks that list from the highest
 * index down, and UnExecute walks it upward, so undo restores clips in the reverse of the order
 * they were removed. AfterExecuteCmd and AfterCPPCmd forward to every child.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    class AudioDeleteCommand : BaseCommand
    {
        /// <summary>
        /// InitCommand replaces this with a sorted copy, so the caller's own list is not reordered.
        /// </summary>
        List<AudioClipContent> _lstAudioClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        List<DeleteAudioCommand> _lstDeleteAudioCommand;

        public AudioDeleteCommand(List<AudioClipContent> lstAudioClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _lstAudioClipContent = lstAudioClipContent;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        /// <summary>
        /// Notifies children in the order the last run used: descending after Execute, and
        /// ascending after UnExecute or before any run.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (_executeType == "Execute")
            {
                for (int itm = _lstDeleteAudioCommand.Count - 1; itm >= 0; itm--)
                {
                    _lstDeleteAudioCommand[itm].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (var itm in _lstDeleteAudioCommand)
                {
                    itm.AfterExecuteCmd();
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var itm in _lstDeleteAudioCommand)
            {
                itm.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();
            for (int itm = _lstDeleteAudioCommand.Count - 1; itm >= 0; itm--)
            {
                var stCmd1 = _lstDeleteAudioCommand[itm].Execute();
                cmdModel.Combine(stCmd1);
            }
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();
            foreach (var itm in _lstDeleteAudioCommand)
            {
                var stCmd1 = itm.UnExecute();
                cmdModel.Combine(stCmd1);
            }
            return cmdModel;
        }

        void InitCommand()
        {
            _lstDeleteAudioCommand = new List<DeleteAudioCommand>();
            // OrderBy is a stable sort, so clips with equal Index keep the caller's order.
            _lstAudioClipContent = _lstAudioClipContent.OrderBy(t => t.ClipData.Index).ToList();
            foreach (var itm in _lstAudioClipContent)
            {
                _lstDeleteAudioCommand.Add(new DeleteAudioCommand(itm, _afterExecCmd));
            }
        }
    }
}
