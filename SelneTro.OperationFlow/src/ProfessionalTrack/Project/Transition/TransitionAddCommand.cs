/*
 * Adds a transition between two adjacent clips on a track as one undoable step, built from a basic
 * delete and a basic add. At construction it looks up any transition already joining the two
 * clips. If one exists, a delete command for it is prepared and the new transition reuses that
 * transition's type and duration, so only the material changes. Execute runs delete then add, and
 * UnExecute undoes add then delete. After each run the inner commands' follow-up hooks fire in
 * that same order, and the selection, property edit and seek frame are taken from the add command.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    public class TransitionAddCommand : BaseCommand
    {
        private MaterialModel _stMaterial;
        private TransitionType _tranType;
        private double _tranTime;
        private string _clipA;
        private string _clipB;
        private string _trackId;

        /// <summary>
        /// Both are built once in InitCommand. The delete command stays null when no transition
        /// joined the two clips, so every use of it is null-guarded.
        /// </summary>
        private BasicAddTransitionCommand _addTransitionCommand;
        private BasicDeleteTransitionCommand _deleteTransitionCommand;

        public TransitionAddCommand(string clipA, string clipB, string trackId, MaterialModel stMaterial, TransitionType tranType, double tranTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipA = clipA;
            _clipB = clipB;
            _trackId = trackId;
            _stMaterial = stMaterial;
            _tranType = tranType;
            _tranTime = tranTime;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Inner hooks run in the order their commands just ran: on Execute the delete went
            // first, on UnExecute the add was undone first.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
            }
            _addTransitionCommand?.AfterExecuteCmd();
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override CommandModel Execute()
        {
            // Selections and property edits are rebuilt on each run, so an undo keeps nothing from
            // the previous Execute.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel allSTCmd = new CommandModel();
            if (_deleteTransitionCommand != null)
            {
                // The found transition is removed before the new one is added; UnExecute reverses
                // this order.
                allSTCmd.Combine(_deleteTransitionCommand.Execute());
            }
            if (_addTransitionCommand != null)
            {
                allSTCmd.Combine(_addTransitionCommand.Execute());
                SetSelections();
                // The playhead target follows the transition the add command created.
                SeekFrame = _addTransitionCommand.SeekFrame;
            }
            return allSTCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel allCommand = new CommandModel();
            // Undo mirrors Execute in reverse: the added transition is removed first, then the
            // deleted one is restored.
            if (_addTransitionCommand != null)
            {
                CommandModel addSTCmd = _addTransitionCommand.UnExecute();
                allCommand.Combine(addSTCmd);
            }
            if (_deleteTransitionCommand != null)
            {
                CommandModel deleteSTCMD = _deleteTransitionCommand.UnExecute();
                allCommand.Combine(deleteSTCMD);
            }
            return allCommand;
        }

        private void InitCommand()
        {
            TransitionContent exitTransition = FindExitTransition();
            if (exitTransition != null)
            {
                _deleteTransitionCommand = new BasicDeleteTransitionCommand(exitTransition, AfterExecCmd);
            }
            // Example: a request for time 1.0 where a transition of time 2.5 already joins the
            // clips yields a new transition with the old type and 2.5; with no existing transition
            // the requested type and time are used.
            TransitionType curType = exitTransition == null ? _tranType : exitTransition.TransitionType;
            double curTimeLength = exitTransition == null ? _tranTime : exitTransition.TranTime;
            _addTransitionCommand = new BasicAddTransitionCommand(_clipA, _clipB, _trackId, _stMaterial, curType, curTimeLength, AfterExecCmd, false);
        }

        private TransitionContent FindExitTransition()
        {
            // The TransitionLogic instance is disposed right after the lookup; the result is the
            // transition between clip A and clip B on the track, or null.
            using (TransitionLogic transLogic = new TransitionLogic())
            {
                return transLogic.FindTransition(_trackId, _clipA, _clipB);
            }
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_addTransitionCommand.Transition));
            PropertyEdits.Add(new PropertyEditEntity(_addTransitionCommand.Transition));
        }
    }
}
