/*
 * Splits a track motion at a given time. It trims the right part off the motion and adds a new
 * motion, from the same raw model, that covers that right part. Both child commands are planned
 * once in the constructor. If either piece would be shorter than TimeConverter.GetMinFPS(),
 * neither child is created, and Execute and UnExecute then have no child work to run. Execute
 * trims and then adds, and takes over the new motion's selection and property edit; UnExecute
 * removes the added motion before restoring the trimmed length. AfterExecuteCmd refreshes the
 * project and forwards notifications in the matching order.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Infrastructure;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class SplitTrackMotionCommand : BaseCommand {
        private AddFilterContent _clipContent;
        private int _splitTime;


        private BasicAddTrackMotionCommand _addMotionCommand;
        private BasicTrimTrackMotionCommand _trimMotionCommand;

        public SplitTrackMotionCommand(AddFilterContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd) {
            _clipContent = clipContent;
            _splitTime = splitTime;
            InitCommand();
        }

        public override void AfterExecuteCmd() {
            RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute) {
                _trimMotionCommand?.AfterExecuteCmd();
                _addMotionCommand?.AfterExecuteCmd();
            } else {
                _addMotionCommand?.AfterExecuteCmd();
                _trimMotionCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel result = new CommandModel();
            result.Combine(_trimMotionCommand?.Execute());
            result.Combine(_addMotionCommand?.Execute());
            if (_addMotionCommand != null) {
                Selections.AddRange(_addMotionCommand.Selections);
                PropertyEdits.AddRange(_addMotionCommand.PropertyEdits);
            }
            return result;
        }

        public override CommandModel UnExecute() {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel result = new CommandModel();
            result.Combine(_addMotionCommand?.UnExecute());
            result.Combine(_trimMotionCommand?.UnExecute());
            return result;
        }

        private void InitCommand() {
            // In and Out are parsed as integers. clipDuration is their difference converted by
            // TimeConverter.GetFPSLength, while _splitTime is compared with In directly.
            int clipBeginTime = int.Parse(_clipContent.In);
            int clipDuration = TimeConverter.GetFPSLength(int.Parse(_clipContent.Out) - clipBeginTime);
            int leftDuration = _splitTime - clipBeginTime;
            int rightDuration = clipDuration - leftDuration;
            if (leftDuration < TimeConverter.GetMinFPS() || rightDuration < TimeConverter.GetMinFPS()) {
                return;
            }
            // addMotionTime equals _splitTime, since it is clipBeginTime plus (_splitTime -
            // clipBeginTime). The trim shortens the right edge by rightDuration so that the two
            // pieces meet at that point.
            int addMotionTime = clipBeginTime + leftDuration;
            _trimMotionCommand = new BasicTrimTrackMotionCommand(_clipContent, 0, -rightDuration, AfterExecCmd);
            _addMotionCommand = new BasicAddTrackMotionCommand(_clipContent.RawModel, _clipContent.TrackID, addMotionTime, rightDuration, AfterExecCmd);
        }
        private void ClearSelectionPropertyEdit() {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}
