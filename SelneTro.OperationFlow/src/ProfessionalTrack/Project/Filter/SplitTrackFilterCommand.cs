/*
 * Splits one track filter at a given time as an undoable command built from two others. A trim
 * shortens the original filter by the length of the second piece, and an add creates a new filter
 * of the same material on the same track for that piece. Execute trims then adds, UnExecute
 * removes the added piece then restores the trim, and AfterExecuteCmd reports in the same order
 * the work was done. If either piece would be too short, no child command is created and every
 * step skips them.
 */
using System;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 分段
    /// </summary>
    public class SplitTrackFilterCommand : BaseCommand
    {
        private AddFilterContent _clipContent;
        private int _splitTime;

        /// <summary>
        /// Both children stay null when InitCommand refuses the split.
        /// </summary>
        private BasicAddTrackFilterCommand _addEffectCommand;
        private BasicTrimTrackFilterCommand _trimEffectCommand;

        public SplitTrackFilterCommand(AddFilterContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            this._splitTime = splitTime;
            this._clipContent = clipContent;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        { 
            // Refreshes the project before any child reports its event.
            this.RefreshProject();

            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _trimEffectCommand?.AfterExecuteCmd();
                _addEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _addEffectCommand?.AfterExecuteCmd();
                _trimEffectCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();

            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var commandModel = new CommandModel();
            commandModel.Combine(_trimEffectCommand?.Execute());
            commandModel.Combine(_addEffectCommand?.Execute());

            if (_addEffectCommand != null)
            {
                // Copies the new second piece's selection, so after a split the right-hand part is
                // selected; undo leaves the selection empty.
                this.Selections.AddRange(_addEffectCommand.Selections);
                this.PropertyEdits.AddRange(_addEffectCommand.PropertyEdits);
            }

            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var commandModel = new CommandModel();
            // Reverse of Execute: the new piece is removed before the original length is restored.
            commandModel.Combine(_addEffectCommand?.UnExecute());
            commandModel.Combine(_trimEffectCommand?.UnExecute());

            return commandModel;
        }

        private void InitCommand()
        {
            var sClipIn = _clipContent.In;
            // In and Out are parsed as integers; int.Parse throws FormatException for text that is
            // not a number.
            var clipInFrame = int.Parse(sClipIn);
            var sClipOut = _clipContent.Out;
            var clipOutFrame = int.Parse(sClipOut);
            var curClipDur = TimeConverter.GetFPSLength(clipOutFrame - clipInFrame);
            // Measured from the filter's In. For example, In 100 and split time 250 give a first
            // piece of 150 and a split start of 100 + 150 = 250, the split time itself.
            var firstPieceClipDur = _splitTime - clipInFrame;
            var secondPieceClipDur = curClipDur - firstPieceClipDur;

            // A piece shorter than GetMinFPS on either side cancels the split and leaves both
            // children null.
            if (firstPieceClipDur < TimeConverter.GetMinFPS() || secondPieceClipDur < TimeConverter.GetMinFPS()) return;
            var splitBeginTime = clipInFrame + firstPieceClipDur;
            // A left change of 0 keeps the start, and a right change of minus the second piece's
            // length pulls the end back by that length.
            this._trimEffectCommand = new BasicTrimTrackFilterCommand(this._clipContent, 0, -secondPieceClipDur, this.AfterExecCmd);
            // The new filter reuses the original's material and track and starts where the first
            // piece ends.
            this._addEffectCommand = new BasicAddTrackFilterCommand(_clipContent.RawModel, _clipContent.TrackID, splitBeginTime, secondPieceClipDur, this.AfterExecCmd);
        }

        private void ClearSelectionPropertyEdit()
        {
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }
    }
}
