/*
 * Splits one track effect into two by combining a trim and an add. The constructor works out both
 * lengths from the effect's In and Out points and the split time. The original effect is shortened
 * at its right edge to end at the split. A new effect from the same material then starts at the
 * split with the remaining length. Execute runs the trim and then the add, and UnExecute runs them
 * in reverse. If either part would be shorter than the minimum, no child commands are made and
 * every call returns an empty command model.
 */
using System;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    /// <summary>
    /// 切割命令
    /// </summary>
    public class SplitTrackEffectCommand : BaseCommand
    {
        SelneTro.Models.JsonModels.AddFilterContent _clipContent;

        private int _splitTime;

        private BasicAddTrackEffectCommand _addEffectCommand;

        private BasicTrimTrackEffectCommand _trimEffectCommand;

        public SplitTrackEffectCommand(SelneTro.Models.JsonModels.AddFilterContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _splitTime = splitTime;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // RefreshProject runs before the child events. The events then follow the run order:
            // trim then add after Execute, and add then trim after an undo.
            RefreshProject();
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

            CommandModel cmd = new CommandModel();
            if (_trimEffectCommand != null) cmd.Combine(_trimEffectCommand.Execute());
            if (_addEffectCommand != null) cmd.Combine(_addEffectCommand.Execute());

            if (_addEffectCommand != null)
            {
                // The add child fills these lists during its Execute, so this copy must come after
                // that call.
                Selections.AddRange(_addEffectCommand.Selections);//添加新的特效
                PropertyEdits.AddRange(_addEffectCommand.PropertyEdits);//添加编辑状态
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            CommandModel cmd = new CommandModel();
            // Undo first removes the new effect and then restores the original length.
            if (_addEffectCommand != null) cmd.Combine(_addEffectCommand.UnExecute());
            if (_trimEffectCommand != null) cmd.Combine(_trimEffectCommand.UnExecute());
            return cmd;
        }

        private void InitCommand()
        {
            // In and Out are stored as strings, so int.Parse throws if they are not numeric.
            int inPoint = int.Parse(_clipContent.In); 
            int duration = TimeConverter.GetFPSLength(int.Parse(_clipContent.Out) - inPoint);
            int frontDuration = _splitTime - inPoint;
            // With In 100, Out 400, a split at 250, and a length of 300 from GetFPSLength, the
            // front part is 150 and the after part is 150.
            int afterDuration = duration - frontDuration;
            // If either part is below the minimum, both child fields stay null, so Execute,
            // UnExecute and AfterExecuteCmd do no child work.
            if (frontDuration < TimeConverter.GetMinFPS() || afterDuration < TimeConverter.GetMinFPS())
            {
                return;
            }
            // This works out to the split time itself, 250 in the example above.
            int beginTime = inPoint + frontDuration;

            // The right edge moves in by the after length, so the original now ends at the split.
            _trimEffectCommand = new BasicTrimTrackEffectCommand(_clipContent, 0, -afterDuration, AfterExecCmd);
            _addEffectCommand = new BasicAddTrackEffectCommand(_clipContent.RawModel, _clipContent.TrackID, beginTime, afterDuration, AfterExecCmd);
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}
