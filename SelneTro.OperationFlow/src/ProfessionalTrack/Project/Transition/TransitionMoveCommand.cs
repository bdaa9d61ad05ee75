/*
 * Moves a transition to a new clip pair on a destination track as one undoable command, composed
 * of basic delete and add commands. At construction it plans deletes for the original transition
 * and for any other transition already between the target clips. It also plans an add that copies
 * the original's material, type and duration. Execute runs the deletes and then the add; UnExecute
 * reverses that order. AfterExecuteCmd replays the sub-commands' events in matching order, then
 * seeks the preview to the resulting transition's midpoint, selects it and refreshes the property
 * panel.
 */
namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.OperationFlow;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;

    internal class TransitionMoveCommand : BaseCommand
    {
        private TransitionContent _transitionContent;
        private string _clipAID;
        private string _clipBID;
        private string _trackId;
        private BasicAddTransitionCommand _addTransitionCommand;
        /// <summary>
        /// Holds the original transition, plus any other transition already between clip A and clip
        /// B on the destination track.
        /// </summary>
        private List<BasicDeleteTransitionCommand> _deleteTransitionCommands;

        public TransitionMoveCommand(TransitionContent transitionContent,
            string clipAID,
            string clipBID,
            string trackId,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _transitionContent = transitionContent; 
            _clipAID = clipAID;
            _clipBID = clipBID;
            _trackId = trackId;
            InitCommand();
        }

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            TransitionContent transitionContent = this._transitionContent;
            RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                // After Execute, the delete events are raised before the add event, and the new
                // transition is used for seek and selection.
                _deleteTransitionCommands.ForEach(t => t.AfterExecuteCmd());
                transitionContent = _addTransitionCommand.Transition;
            }

            // After undo, the add command reports TransitionDelete first, then each delete command
            // reports TransitionAdd for its restored transition. The original content is used for
            // seek and selection.
            _addTransitionCommand?.AfterExecuteCmd();
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _deleteTransitionCommands.ForEach(t => t.AfterExecuteCmd());
            }

            // Midpoint with integer division; for example, BeginTime 500 and Duration 25 seek to
            // 512.
            int seekTime = transitionContent.BeginTime + transitionContent.Duration / 2;
            PreviewSeek(seekTime);

            await SetSelection(transitionContent);

            var list = new List<PropertyEditEntity>() { new PropertyEditEntity(transitionContent) };
            await UpdatePropertyEdit(list, true);
        }

        public override void AfterCPPCmd(string msg) { }

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // Deletes run first so the destination slot is free before the add.
            _deleteTransitionCommands.ForEach(t =>
            {
                stCmd.Combine(t.Execute());
            });
            stCmd.Combine(_addTransitionCommand.Execute());
            return stCmd;
        }

        /// <summary>
        /// 执行撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Undo reverses the order: it removes the added transition, then restores the deleted
            // ones.
            stCmd.Combine(_addTransitionCommand.UnExecute());
            _deleteTransitionCommands.ForEach(t =>
            {
                stCmd.Combine(t.UnExecute());
            });
            return stCmd;
        }
        
        private void InitCommand()
        {
            this._deleteTransitionCommands = new List<BasicDeleteTransitionCommand>();
            // The new transition reuses the original's material, type and duration between the
            // target clips on the destination track. It is not in batch mode, so its own
            // AfterExecuteCmd fires the callback.
            _addTransitionCommand = new BasicAddTransitionCommand(_clipAID, _clipBID, _trackId, _transitionContent.RawModel, _transitionContent.TransitionType,
                _transitionContent.TranTime, AfterExecCmd);

            // Delete commands are built here, before anything changes, so they capture the
            // thumbnails and seek times of transitions still in place.
            _deleteTransitionCommands.Add(new BasicDeleteTransitionCommand(_transitionContent, AfterExecCmd));
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                var transitionA = transitionLogic.FindTransition(_trackId, this._clipAID, this._clipBID);
                // The Equals check keeps the moved transition from being scheduled for deletion
                // twice when it already sits between the same clips.
                if (transitionA != null && !Equals(transitionA, _transitionContent))
                {
                    _deleteTransitionCommands.Add(new BasicDeleteTransitionCommand(transitionA, AfterExecCmd));
                }
            }
        }

        private void ClearSelections()
        {
            // Both the selection and property edit lists are emptied before execute and undo;
            // AfterExecuteCmd then sets a fresh selection.
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }

        /// <summary>
        /// 设置 转场的  绿色边框 选中
        /// </summary>
        /// <param name="transitionContent"></param>
        private async Task SetSelection(TransitionContent transitionContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(transitionContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.ClipSelect, EventData = Selections });
        }
    }
}
