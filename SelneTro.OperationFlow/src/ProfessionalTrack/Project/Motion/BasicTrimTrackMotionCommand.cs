/*
 * Trims one edge of a track motion by a signed amount through MotionLogic.TrimClip, and undoes the
 * trim by applying the negated amounts. GetAlignmentAndChanged reduces the left/right pair to an
 * edge flag and a single change. When both amounts are nonzero the left change wins, so each call
 * trims only one edge. After either direction, AfterExecuteCmd asks the base class to notify the
 * UI of the motion's begin and end time.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.Model.EnumType;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class BasicTrimTrackMotionCommand : BaseCommand {
        private AddFilterContent _filterContent;
        private int _leftChanged;
        private int _rightChanged;

        public BasicTrimTrackMotionCommand(AddFilterContent filterContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd) {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
        }

        public override void AfterExecuteCmd() {
            NotifyUiBeginEndTime(_filterContent, TimeLineItemType.Motion);
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            CommandModel result = new CommandModel();
            CommandModel commandModel = Trim(_leftChanged, _rightChanged);
            result.Combine(commandModel);
            return result;
        }

        public override CommandModel UnExecute() {
            CommandModel result = new CommandModel();
            CommandModel commandModel = Trim(-_leftChanged, -_rightChanged);
            result.Combine(commandModel);
            return result;
        }

        private CommandModel Trim(int leftChanged, int rightChanged) {
            // Example: left 0 and right -30 give alignment 1 and changed -30; the undo passes 0
            // and 30 and gives alignment 1 and changed 30.
            GetAlignmentAndChanged(leftChanged, rightChanged, out var alignment, out var changed);
            CommandModel result;
            using (var motionLogic = new MotionLogic()) {
                result = motionLogic.TrimClip(_filterContent, alignment, changed);
            }
            return result;
        }

        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed) {
            // When both amounts are zero, alignment 0 and changed 0 are passed on to TrimClip.
            alignment = 0;
            changed = 0;
            if (left != 0) {
                alignment = 0;
                changed = left;
            } else if (right != 0) {
                alignment = 1;
                changed = right;
            }
        }
    }
}
