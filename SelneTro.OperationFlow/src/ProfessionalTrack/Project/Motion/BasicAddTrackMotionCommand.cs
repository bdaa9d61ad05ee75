/*
 * Adds a motion effect to a track as an undoable command. Execute creates the motion through
 * MotionLogic and makes it the only selection and property-edit target. UnExecute deletes it again
 * by its ID and track ID. AfterExecuteCmd reports the add or the delete to the callback given to
 * the base constructor. The first Execute builds the filter content from the material, track,
 * begin time and duration and keeps it in _filterContent, and every later Execute (a redo) re-adds
 * that stored content instead of building new content. UnExecute reads _filterContent, so it needs
 * an earlier Execute.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Infrastructure;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class BasicAddTrackMotionCommand : BaseCommand {
        #region const & variable

        private MaterialModel _material;
        private AddFilterContent _filterContent;
        private int _beginTime;
        private int _duration;
        private string _trackId;

        #endregion

        #region property

        /// <summary>
        /// Returns the created content only while the last run was Execute, so a caller reading it
        /// after an undo gets null instead of a motion that has been deleted.
        /// </summary>
        public AddFilterContent FilterContent {
            get {
                if (CurrentCmdExecuteType != CmdExecuteType.Execute) {
                    return null;
                }

                return _filterContent;
            }
        }

        /// <summary>
        /// Begin time of the created motion; it reads _filterContent, so it can only be used once
        /// Execute has run.
        /// </summary>
        public int SeekFrame => _filterContent.BeginTime;

        #endregion

        #region function

        public BasicAddTrackMotionCommand(MaterialModel material, string trackId, int beginTime, int duration, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd) {
            _material = material;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override void AfterExecuteCmd() {
            var eventType = CurrentCmdExecuteType == CmdExecuteType.Execute
                ? ProfessionalTrackEventType.TrackMotionAdd
                : ProfessionalTrackEventType.TrackMotionDelete;
            var entity = new ProfessionalTrackEventEntity() {
                EventType = eventType,
                EventData = _filterContent,
            };
            AfterExecCmd?.Invoke(entity);
        }

        public override CommandModel Execute() {
            // Both lists are cleared first so that a redo does not add a second entry for the same
            // motion to Selections and PropertyEdits.
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel result = new CommandModel();
            result.Combine(AddMotion());
            Selections.Add(new SelectedOperEntity(_filterContent));
            PropertyEdits.Add(new PropertyEditEntity(_filterContent));
            return result;
        }

        public override CommandModel UnExecute() {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel result = new CommandModel();
            result.Combine(DeleteTrackMotion());
            return result;
        }

        private CommandModel DeleteTrackMotion() {
            using (var motionLogic = new MotionLogic()) {
                return motionLogic.DeleteTrackMotion(_filterContent.ID, _filterContent.TrackID);
            }
        }

        private CommandModel AddMotion() {
            using (var motionLogic = new MotionLogic()) {
                // Only the first call builds new content from the constructor values; Item1 is the
                // created filter content, kept for redo and undo, and Item2 is the command model
                // that is returned.
                if (_filterContent == null) {
                    var result = motionLogic.AddTrackMotion(_material, _trackId, _beginTime, _duration);
                    _filterContent = result.Item1;
                    return result.Item2;
                }

                return motionLogic.AddTrackMotion(_filterContent);
            }
        }

        private void ClearSelectionPropertyEdit() {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        #endregion
    }
}
