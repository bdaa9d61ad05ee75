/*
 * Records a location or scale edit made in the preview as an undoable command. Execute applies the
 * change from the original to the new properties through MediaLogic.EditLocationScale, and
 * UnExecute applies it back from new to original. AfterExecuteCmd handles the first run
 * differently from later undo or redo runs. The first run only takes a screenshot at the recorded
 * frame, while later runs seek, reselect the clip and update the preview edit. Every run then
 * updates the property panel and clears the first-run flag.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class MediaPreviewEditCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        /// <summary>
        /// State before the edit. Execute goes from this to _newValue, and UnExecute goes the other
        /// way.
        /// </summary>
        private ResizeEditPropertiesModel _orginValue;
        private ResizeEditPropertiesModel _newValue;

        // Position records the starting position of the dragging operation
        private readonly int _currentFrameIndex;

        //Mark the first execution
        private bool _firstExecute = true;

        public MediaPreviewEditCommand(AddClipContent clipContent, ResizeEditPropertiesModel orginValue, ResizeEditPropertiesModel newValue, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _orginValue = orginValue;
            _newValue = newValue;
            _currentFrameIndex = currentFrameIndex;
        }

        public override void AfterCPPCmd(string msg)
        { }

        /// <summary>
        /// Because this method is async void, the caller returns at the first await and cannot
        /// await the updates below.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            var seekTime = _clipContent.BeginTime;
            // It must not be the first execution (the redo is executed when the editing operation is successful)
            if (!_firstExecute)
            {
                PreviewSeek(seekTime, false, null);
                await SetSelection(_clipContent);
                await UpdatePreviewEdit(seekTime, _clipContent.ID);
            }
            else
            {
                // On the first run, the preview is captured at the frame where the drag started.
                await TakePlayViewScreenshot(_currentFrameIndex);
            }

            // The redraw flag passed on is false on the first run and true on every later run.
            await UpdatePropertyEdit(_clipContent);
            // Cleared after the first call, so each later undo or redo takes the seek and
            // selection path.
            _firstExecute = false;
        }

        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            // Raises HandleSelection with the Selections list, which now holds only this clip.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.HandleSelection,
                EventData = Selections
            });
        }

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var lstProperty = new List<PropertyEditEntity>() { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(lstProperty, !_firstExecute);
        }

        public override CommandModel Execute()
        {
            var stCmd = new CommandModel();
            EditProperty(_orginValue, _newValue, stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            var stCmd = new CommandModel();
            EditProperty(_newValue, _orginValue, stCmd);
            return stCmd;
        }

        /// <summary>
        /// Get command string for editing attributes
        /// </summary>
        private void EditProperty(ResizeEditPropertiesModel srcResizeModel, ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            // The command built by MediaLogic is merged into the caller's stCmd rather than
            // returned.
            using var mediaLogic = new MediaLogic();
            var stMediaCmd = mediaLogic.EditLocationScale(_clipContent, srcResizeModel, destResizeModel);
            stCmd.Combine(stMediaCmd, isContains: true);
        }
    }
}
