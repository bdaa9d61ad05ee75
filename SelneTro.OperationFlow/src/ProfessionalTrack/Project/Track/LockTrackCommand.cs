/*
 * Toggles a track's lock flag. The constructor records the current state, Execute sets the
 * opposite and UnExecute restores the recorded one, each by writing IsLocked on the TrackContent
 * that TrackLogic returns for the track id. AfterExecuteCmd then publishes an UpdateTrackLock
 * event and refreshes preview, properties, the play/edit view, the selection and the project, in
 * that order.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    internal class LockTrackCommand : BaseCommand
    {
        private bool _oldIsLocked;
        private bool _newIsLocked;
        private string _trackId;
        private int _currentFrameIndex;
        public LockTrackCommand(int currentFrameIndex, string trackId, bool isLocked, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _trackId = trackId;
            _oldIsLocked = isLocked;
            _currentFrameIndex = currentFrameIndex;
        }
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// Because this is async void, callers cannot await the refresh chain. The lock event is
        /// invoked without await, while the steps after it run one after another.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.UpdateTrackLock,
                EventData = new Models.OperationFlow.ProfessionalEntity.Track.LockTrackEntity() { TrackId = _trackId, IsLocked = _newIsLocked }
            });
            await UpdatePreviewEdit(_currentFrameIndex, null, false, true);
            await UpdatePropertyEdit(null, true);
            await SwitchPlayEditView(false);
            await SetSelection();
            RefreshProject();
        }

        public override CommandModel Execute()
        {
            // The new state is derived from the constructor value every time, so redo always lands
            // on the same state. Example: created with false, Execute gives true and UnExecute
            // gives false.
            _newIsLocked = !_oldIsLocked;
            UpdateTrackLocked(_newIsLocked);
            return new CommandModel();
        }

        public override CommandModel UnExecute()
        {
            _newIsLocked = _oldIsLocked;
            UpdateTrackLocked(_newIsLocked);
            return new CommandModel();
        }
        private void UpdateTrackLocked(bool isLocked)
        {
            using (TrackLogic bl = new TrackLogic())
            {
                var track = bl.GetTrackContentByTrackId(_trackId);
                track.IsLocked = isLocked;
            }
        }
        private async Task SetSelection()
        {
            // Selections is cleared before being sent, so the SetSelection event always carries an
            // empty selection.
            Selections.Clear();
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.SetSelection, EventData = Selections });
        }
    }
}
