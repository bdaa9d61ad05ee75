/*
 * Removes one motion effect from a clip as an undoable command through MediaLogic. Execute deletes
 * the effect by the filter content's ID, and UnExecute adds the same filter content back to the
 * clip. AfterExecuteCmd passes the stored filter content to the callback, tagged ClipMotionDelete
 * after Execute and ClipMotionAdd after UnExecute. The callback is optional, and when it is null
 * nothing is reported.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class BasicClipMotionDeleteCommand : BaseCommand {
        #region const & variable

        private readonly AddClipContent _clipContent;
        private readonly AddFilterContent _filterContent;

        #endregion

        #region function

        public BasicClipMotionDeleteCommand(AddClipContent clipContent, AddFilterContent filterContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd) {
            _clipContent = clipContent;
            _filterContent = filterContent;
        }

        public override CommandModel Execute() {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            using (var mediaLogic = new MediaLogic()) {
                // Deleting needs only the ID, but the full content is kept so that UnExecute can
                // give it back to MediaLogic unchanged.
                return mediaLogic.DeleteMotion(_clipContent, _filterContent.ID);
            }
        }

        public override CommandModel UnExecute() {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            using (var mediaLogic = new MediaLogic()) {
                return mediaLogic.AddMotion(_clipContent, _filterContent);
            }
        }

        public override void AfterExecuteCmd() {
            var entity = new ProfessionalTrackEventEntity {
                EventType = ProfessionalTrackEventType.ClipMotionDelete,
                EventData = _filterContent
            };
            // This overwrites the event type set in the initializer based on the last run; any
            // value of CurrentCmdExecuteType other than Execute or UnExecute throws
            // ArgumentOutOfRangeException.
            switch (CurrentCmdExecuteType) {
                case CmdExecuteType.Execute:
                    entity.EventType = ProfessionalTrackEventType.ClipMotionDelete;
                    break;
                case CmdExecuteType.UnExecute:
                    entity.EventType = ProfessionalTrackEventType.ClipMotionAdd;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            AfterExecCmd?.Invoke(entity);
        }

        public override void AfterCPPCmd(string msg) {
        }

        #endregion
    }
}
