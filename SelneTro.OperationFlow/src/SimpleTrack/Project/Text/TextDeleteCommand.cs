/*
 * Deletes a set of text clips as one undoable step by wrapping one DeleteTextCommand per clip,
 * sorted by ascending Index. Execute walks the list from the highest Index down, and UnExecute
 * walks it from the lowest up, so undo restores clips in the reverse of the deletion order.
 * AfterExecuteCmd repeats whichever order ran last, and SeekFrame always comes from the
 * lowest-Index command.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class TextDeleteCommand : BaseCommand
    {
        private readonly List<AddClipContent> _lstClipContent;
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        List<DeleteTextCommand> _lstCommand;
        int _seekFrame;
        /// <summary>
        /// 播放器跳转指针
        /// </summary>
        public int SeekFrame
        {
            get
            {
                return _seekFrame;
            }
        }

        public TextDeleteCommand(List<AddClipContent> lstClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            // Sorting fixes the order that both loops rely on: Indexes 5, 2, 8 become 2, 5, 8 and
            // are deleted as 8, 5, 2. The list must be non-null; an empty one yields no inner
            // commands.
            _lstClipContent = lstClipContent.OrderBy(t => t.Index).ToList();
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (_executeType=="Execute")
            {
                for (int i = _lstCommand.Count-1; i >=0 ; i--)
                {
                    _lstCommand[i].AfterExecuteCmd();
                }
            }
            else
            {
                foreach (DeleteTextCommand cmd in _lstCommand)
                {
                    cmd.AfterExecuteCmd();
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            // Forwards the message to every inner command in ascending Index order, whichever way
            // the last run went.
            foreach (DeleteTextCommand cmd in _lstCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel result = new CommandModel();
            // Runs in descending order, so position 0 runs last here and its seek frame is the one
            // kept.
            for (int i = _lstCommand.Count-1; i >=0 ; i--)
            {
                DeleteTextCommand cmd = _lstCommand[i];
                CommandModel model = cmd.Execute();
                result.Combine(model);

                /// 播放器跳转指针
                if (i==0)
                {
                    _seekFrame = cmd.SeekFrame;
                }
            }
            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();
            // Position 0 is restored first and supplies the seek frame; with an empty list the
            // frame keeps its previous value.
            for (int i = 0; i < _lstCommand.Count; i++)
            {
                DeleteTextCommand cmd = _lstCommand[i];
                CommandModel model = cmd.UnExecute();
                result.Combine(model);

                /// 播放器跳转指针
                if (i == 0)
                {
                    _seekFrame = cmd.SeekFrame;
                }
            }
            return result;
        }
        private void InitCommand()
        {
            _lstCommand = new List<DeleteTextCommand>();
            foreach (AddClipContent item in _lstClipContent)
            {
                _lstCommand.Add(new DeleteTextCommand(item, _afterExecCmd));
            }
        }
    }
}
