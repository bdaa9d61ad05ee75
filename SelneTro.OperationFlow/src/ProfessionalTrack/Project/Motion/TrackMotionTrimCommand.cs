/*
 * Trims the left or right edge of a track motion as a user-level step around a
 * BasicTrimTrackMotionCommand, merging the base placeholder into the result in both directions.
 * After either direction, AfterExecuteCmd refreshes the project and lets the child notify the
 * begin and end times. It then seeks the preview to the trimmed edge, leaves the play-edit view,
 * selects the motion, and updates preview edit and property edit for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    public class TrackMotionTrimCommand : BaseCommand {
        private AddFilterContent _filterContent;
        private int _leftChanged;
        private int _rightChanged;

        private BasicTrimTrackMotionCommand _trimTrackMotionCommand;

        public TrackMotionTrimCommand(AddFilterContent filterContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd) {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            InitCommand();
        }

        /// <summary>
        /// Because this is async void, the awaited UI updates finish after the caller has moved on.
        /// </summary>
        public override async void AfterExecuteCmd() {
            RefreshProject();
            _trimTrackMotionCommand?.AfterExecuteCmd();
            // The seek goes to the end time when a right change was given and to the begin time
            // otherwise, and the same edge is used after an undo.
            int seekTime = _filterContent.BeginTime;
            if (_rightChanged != 0) {
                seekTime = _filterContent.EndTime;
            }
            PreviewSeek(seekTime, true, LimitUpgradeAction.TrackMotionTrim);
            await SwitchPlayEditView(false);
            await SetSelection();
            await UpdatePreviewEdit(seekTime, _filterContent.ID);
            var propertyEdits = new List<PropertyEditEntity>() {
                new PropertyEditEntity(_filterContent)
            };
            await UpdatePropertyEdit(propertyEdits);
        }

        public override void AfterCPPCmd(string msg) {
        }

        public override CommandModel Execute() {
            CommandModel result = new CommandModel();
            if (_trimTrackMotionCommand != null) {
                result.Combine(_trimTrackMotionCommand.Execute());
                result.Combine(AppendPlaceholder());
            }
            return result;
        }

        public override CommandModel UnExecute() {
            CommandModel result = new CommandModel();
            if (_trimTrackMotionCommand != null) {
                result.Combine(_trimTrackMotionCommand.UnExecute());
                result.Combine(AppendPlaceholder());
            }
            return result;
        }

        private void InitCommand() {
            _trimTrackMotionCommand = new BasicTrimTrackMotionCommand(_filterContent, _leftChanged, _rightChanged, AfterExecCmd);
        }
        private async Task SetSelection() {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_filterContent));
            // Sends the single selected motion to the callback as an UpdateSelection event.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity {
                EventType = ProfessionalTrackEventType.UpdateSelection,
                EventData = Selections
            });
        }
    }
}
