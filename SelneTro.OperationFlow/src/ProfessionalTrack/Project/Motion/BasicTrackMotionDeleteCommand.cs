/*
 * Deletes one motion effect from its track as an undoable command through MotionLogic, identified
 * by the stored filter content's ID and track ID, and UnExecute re-adds that same content.
 * AfterExecuteCmd reports TrackMotionDelete, or TrackMotionAdd after an undo, with the content as
 * event data. The field is readonly, so repeated undo and redo always act on the same content
 * object.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class BasicTrackMotionDeleteCommand : BaseCommand {
        #region const & variable

        private readonly AddFilterContent _filterContent;

        #endregion

        #region function

        public BasicTrackMotionDeleteCommand(AddFilterContent filterContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd) {
            _filterContent = filterContent;
        }

        public override void AfterExecuteCmd() {
            // Any execute type other than UnExecute is reported as a delete.
            var entity = new ProfessionalTrackEventEntity {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TrackMotionAdd : ProfessionalTrackEventType.TrackMotionDelete,
                EventData = _filterContent,
            };
            AfterExecCmd?.Invoke(entity);
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return DeleteTrackMotion();
        }

        public override CommandModel UnExecute() {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return AddTrackMotion();
        }

        private CommandModel AddTrackMotion() {
            using (var motionLogic = new MotionLogic()) {
                // Passes the whole held content back instead of rebuilding the motion from
                // separate parameters.
                return motionLogic.AddTrackMotion(_filterContent);
            }
        }

        private CommandModel DeleteTrackMotion() {
            using (var motionLogic = new MotionLogic()) {
                return motionLogic.DeleteTrackMotion(_filterContent.ID, _filterContent.TrackID);
            }
        }

        #endregion
    }
}
