/*
 * Moves a transition on the timeline by combining two child commands over the same transition
 * content: a delete at its current place, and an add of the same raw model, type and duration at
 * the target index. Execute runs the delete and then the add. UnExecute undoes the add and then
 * the delete, so the steps are reversed in opposite order. Execute and UnExecute record which
 * direction ran, and AfterExecuteCmd reads that record to choose the child callback order, the
 * seek frame and the selection it reports through the shared callback.
 */
using System;

using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MoveTransitionCommand : BaseCommand
    {
        private AddTransitionContent _transitionContent = null;
        private int _toIndex;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        /// <summary>
        /// Holds "Execute" or "UnExecute" from the last call. AfterExecuteCmd and SetSelection
        /// branch on it, so they only give a meaningful result after one of those calls.
        /// </summary>
        private string _executeType;

        private DeleteTransitionCommand _deleteTransitionCommand = null;
        private AddTransitionCommand _addTransitionCommand = null;
        private SelectionEneity _selectionEneity = null;
        private int _seekTime;

        public MoveTransitionCommand(AddTransitionContent transitionContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            _transitionContent = transitionContent;
            _toIndex = toIndex;
            _afterExecCmd = afterExecCmd;

            // The children are built from _afterExecCmd and _toIndex, so both must be assigned
            // before this call.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // After undo the reported transition stays the original content. After Execute it is
            // replaced by the newly added transition, taken from the add command's Selection.
            AddTransitionContent selectClipContent = _transitionContent;
            if (_executeType == "Execute")
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
                _addTransitionCommand?.AfterExecuteCmd();
                selectClipContent = _addTransitionCommand.Selection;
            }
            else
            {
                // Undo ran the add first, so the add command's callback also runs first here.
                _addTransitionCommand?.AfterExecuteCmd();
                _deleteTransitionCommand?.AfterExecuteCmd();
            }

            // The seek frame defaults to the delete command's SeekFrame, which is the value used
            // after undo. After Execute the add command's SeekFrame replaces it.
            _seekTime = _deleteTransitionCommand.SeekFrame;
            if (_executeType == "Execute")
            {
                _seekTime = _addTransitionCommand.SeekFrame;
            }
            // The transition refresh notice goes out before the render request, and both carry the
            // same seek frame.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.RefreshDeleteTransition, TransitionContent = selectClipContent, SeekTime = _seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.RenderView, SeekTime = _seekTime });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _deleteTransitionCommand?.AfterCPPCmd(msg);
            _addTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();

            // 1.删除
            if (_deleteTransitionCommand != null)
            {
                var execute = _deleteTransitionCommand.Execute();
                cmdModel.Combine(execute);
            }

            // 2.添加
            if (_addTransitionCommand != null)
            {
                var execute = _addTransitionCommand.Execute();
                cmdModel.Combine(execute);
            }

            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();

            // 1.添加
            if (_addTransitionCommand != null)
            {
                var unexecute = _addTransitionCommand.UnExecute();
                cmdModel.Combine(unexecute);
            }

            // 2.删除
            if (_deleteTransitionCommand != null)
            {
                var unexecute = _deleteTransitionCommand.UnExecute();
                cmdModel.Combine(unexecute);
            }

            return cmdModel;
        }

        private void InitCommand()
        {
            _deleteTransitionCommand = new DeleteTransitionCommand(_transitionContent, _afterExecCmd);
            // Rebuilds the transition at _toIndex from the original content's raw model, type and
            // duration. The two trailing flags are passed as given.
            _addTransitionCommand = new AddTransitionCommand(_transitionContent.RawModel, _transitionContent.TransitionType, _transitionContent.Duration, _toIndex, _afterExecCmd, true, false);
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            // After Execute the new transition is marked; after undo the original one is marked.
            if (_executeType == "Execute")
            {
                _selectionEneity.AddTransitions.Add(_addTransitionCommand.Selection);
            }
            else
            {
                _selectionEneity.AddTransitions.Add(_transitionContent);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetMarkTransition, Selection = _selectionEneity });
        }
    }
}
