/*
 * Moves a track motion to a destination time and track, optionally with trimmed edges, as one
 * undoable step built from child commands planned in the constructor. Moving to another track
 * deletes the motion and adds a new one from its raw model on the destination track. Staying on
 * the same track only updates the motion's begin and end time. If the destination track index is
 * past the current video track count, a new media track is added first. After either direction,
 * AfterExecuteCmd refreshes the project, forwards child notifications, seeks the preview to the
 * motion's begin time, and updates selection, preview edit and property edit for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.Infrastructure;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Communication;
using SelneTro.Models.Ext;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    internal class TrackMotionMoveCommand : BaseCommand {
        #region const & variable

        private AddFilterContent _clipContent;
        private int _destTime;

        private string _desTrackId;

        private BasicTrackMotionDeleteCommand _deleteMotionCommand;
        private BasicAddTrackMotionCommand _addMotionCommand;
        private UpdateBeginEndTimeCommand _beginEndTimeCommand;
        private AddMediaTrackCommand _addTrackCommand;
        private string _srcTrack;
        private int _seekTime;
        private int _trimLeft;
        private int _trimRight;

        #endregion

        #region function

        public TrackMotionMoveCommand(AddFilterContent clipContent, int destTime, string desTrackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd) {
            _clipContent = clipContent;
            _destTime = destTime;
            _desTrackId = desTrackId;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _srcTrack = _clipContent.TrackID;
            InitCommand();
        }

        /// <summary>
        /// Because this is async void, the awaited steps complete after control has returned to the
        /// caller, and exceptions thrown in them do not reach the caller.
        /// </summary>
        public override async void AfterExecuteCmd() {
            RefreshProject();
            // After a cross-track Execute this is the newly added motion; after an undo, or for a
            // same-track move, it is the original content.
            var clipContent = GetCurrentClipContent();
            _seekTime = clipContent.BeginTime;
            NotifyText();
            PreviewSeek(_seekTime, true, LimitUpgradeAction.TrackMotionMove);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(_seekTime, clipContent.ID);
            await UpdatePropertyEdit(clipContent);
        }

        private void NotifyText() {
            // Notifications follow the order of the work. On Execute the new track is announced
            // first, then the delete, then the add. On undo the add child reports its delete
            // first, then the original's re-add, and the track comes last.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute) {
                _addTrackCommand?.AfterExecuteCmd();
                if (_addMotionCommand != null) {
                    _deleteMotionCommand?.AfterExecuteCmd();
                    _addMotionCommand.AfterExecuteCmd();
                } else {
                    _beginEndTimeCommand?.AfterExecuteCmd();
                }
            } else {
                if (_addMotionCommand != null) {
                    _addMotionCommand.AfterExecuteCmd();
                    _deleteMotionCommand?.AfterExecuteCmd();
                } else {
                    _beginEndTimeCommand?.AfterExecuteCmd();
                }

                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel result = new CommandModel();
            // The track is added before the motion commands run, so a motion moved past the last
            // video track has a track to be added to.
            if (_addTrackCommand != null) {
                var tempModel = _addTrackCommand.Execute();
                result.Combine(tempModel);
            }
            if (_deleteMotionCommand != null) {
                var delModel = _deleteMotionCommand.Execute();
                result.Combine(delModel);
            }
            if (_addMotionCommand != null) {
                var addModel = _addMotionCommand.Execute();
                result.Combine(addModel);
            }
            if (_beginEndTimeCommand != null) {
                var endModel = _beginEndTimeCommand.Execute();
                result.Combine(endModel);
            }
            result.Combine(AppendPlaceholder());
            return result;
        }

        public override CommandModel UnExecute() {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel result = new CommandModel();
            // Undo runs the delete's undo, which re-adds the original, before the add's undo,
            // which removes the new motion, and then removes any added track.
            if (_deleteMotionCommand != null) {
                var delModel = _deleteMotionCommand.UnExecute();
                result.Combine(delModel);
            }
            if (_addMotionCommand != null) {
                var addModel = _addMotionCommand.UnExecute();
                result.Combine(addModel);
            }
            if (_addTrackCommand != null) {
                var model = _addTrackCommand.UnExecute();
                result.Combine(model);
            }
            if (_beginEndTimeCommand != null) {
                var endModel = _beginEndTimeCommand.UnExecute();
                result.Combine(endModel);
            }
            result.Combine(AppendPlaceholder());
            return result;
        }

        private void InitCommand() {
            InitMoveCommand();
            InitTrackCommand();
        }

        private void InitMoveCommand() {
            // Example: Duration 100, _trimRight 10 and _trimLeft 20 give 90. This length is used
            // both for the cross-track add and for the same-track end time.
            int duration = _clipContent.Duration + _trimRight - _trimLeft;
            // Track IDs are compared as strings.
            if (_srcTrack != _desTrackId) {
                _deleteMotionCommand = new BasicTrackMotionDeleteCommand(_clipContent, AfterExecCmd);
                _addMotionCommand = new BasicAddTrackMotionCommand(_clipContent.RawModel, _desTrackId, _destTime, duration, AfterExecCmd);
            } else {
                // The end time is _destTime plus the duration converted by TimeConverter.GetOut,
                // while the cross-track add gets the unconverted duration.
                _beginEndTimeCommand = new UpdateBeginEndTimeCommand(_clipContent, _destTime, _destTime + TimeConverter.GetOut(duration), AfterExecCmd);
            }
        }

        private void InitTrackCommand() {
            using (var trackLogic = new TrackLogic()) {
                int trackCount = trackLogic.GetVideoTrackCount();
                // GetTrackID turns the destination track ID into an index. With 3 video tracks, an
                // index of 3 or more makes 2 < index true and adds a track.
                int index = _desTrackId.GetTrackID();
                if (trackCount - 1 < index) {
                    AddNewTrack();
                }
            }
        }

        private void AddNewTrack() {
            _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
        }

        private async Task UpdatePropertyEdit(AddFilterContent clipContent) {
            var propertyEdits = new List<PropertyEditEntity>() {
                new PropertyEditEntity(clipContent)
            };
            await UpdatePropertyEdit(propertyEdits);
        }

        private AddFilterContent GetCurrentClipContent() {
            if (_addMotionCommand != null && CurrentCmdExecuteType == CmdExecuteType.Execute) {
                return _addMotionCommand.FilterContent;
            } else {
                return _clipContent;
            }
        }

        private async Task SetSelection(AddFilterContent clipContent) {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            // Selections is replaced by the single current motion and sent to the callback as an
            // UpdateSelection event.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity {
                EventType = ProfessionalTrackEventType.UpdateSelection,
                EventData = Selections
            });
        }
        #endregion
    }
}
