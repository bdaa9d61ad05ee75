/*
 * Edits the properties of one transition by handing the change and its undo to an
 * EditTransitionCommand built from the old and new property sets. After a run, it refreshes the
 * project and lets the inner command notify. It then raises three notifications through the
 * callback: the edited transition with a seek time, a seek-time refresh, and a selection holding
 * only that transition.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class TransitionEditCommand : BaseCommand
    {
        AddTransitionContent _clipContent;
        TransitionPropertiesModel _srcEditProperties;
        TransitionPropertiesModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        private EditTransitionCommand _editTransitionCommand;
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// Recomputed in each AfterExecuteCmd from the inner command's SeekFrame.
        /// </summary>
        int _seekTime;

        public TransitionEditCommand(AddTransitionContent clipContent, TransitionPropertiesModel srcEditProperties, TransitionPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            // Created once here, so redo and undo act on the same inner command and its state.
            _editTransitionCommand = new EditTransitionCommand(clipContent, srcEditProperties, desEditProperties, afterExecCmd, false);
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _editTransitionCommand?.AfterExecuteCmd();
            _seekTime= CalcSeekTime();
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.EditTransition,
                TransitionContent = _clipContent,
                SeekTime=_seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.RefreshSeekTime,
                SeekTime=_seekTime
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _editTransitionCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            return _editTransitionCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _editTransitionCommand.UnExecute();
        }

        /// <summary>
        /// Gives half the transition length, signed by side. In type with In "30" gives -15, Out
        /// type with Out "30" gives 15, and any other type gives 0. int.Parse throws on text that
        /// is not an integer.
        /// </summary>
        private int CalcTranOut(AddTransitionContent transition)
        {
            var tranOut = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.In:
                    tranOut = -int.Parse(transition.In) / 2;
                    break;
                case TransitionType.Out:
                    tranOut = int.Parse(transition.Out) / 2;
                    break;
            }
            return tranOut;
        }

        /// <summary>
        /// Shifts the inner seek frame by half the transition length: earlier for In, later for
        /// Out. Example: SeekFrame 200 with Out "25" gives 200 + 12 = 212 under integer division;
        /// In "25" gives 188.
        /// </summary>
        private int CalcSeekTime()
        {
            int seekTime = _editTransitionCommand.SeekFrame;
            if (_clipContent.TransitionType == TransitionType.Out)
            {
                seekTime += int.Parse(_clipContent.Out) / 2;
            }
            else if (_clipContent.TransitionType == TransitionType.In)
            {
                seekTime -= int.Parse(_clipContent.In) / 2;
            }
            return seekTime;
        }

        /// <summary>
        /// Clearing first makes the transition the only selected item.
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddTransitions.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.Select,
                Selection = _selectionEneity
            });
        }
    }
}
