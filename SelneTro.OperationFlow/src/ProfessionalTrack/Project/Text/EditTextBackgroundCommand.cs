/*
 * Wraps BasicTextBackgroundCommand, the location and scale edit, with preview and panel updates.
 * Execute and UnExecute delegate to the inner command and merge its CommandModel into a new
 * result. AfterExecuteCmd refreshes the project through both commands. On the first run it
 * screenshots the given frame; on every later run it seeks to the clip's begin time, reselects the
 * clip and refreshes the preview and HTML overlay. The property panel is updated each time.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    public class EditTextBackgroundCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        private ResizeEditPropertiesModel _desEditProperties;

        private BasicTextBackgroundCommand _backgroundCommand;
        /// <summary>
        /// Frame index captured at construction; only the first AfterExecuteCmd reads it.
        /// </summary>
        private readonly int _currentFrameIndex;
        /// <summary>
        /// Distinguishes the initial execution from later redo or undo runs. It is flipped at the
        /// end of AfterExecuteCmd.
        /// </summary>
        private bool _firstExecute = true;

        #region method


        public EditTextBackgroundCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _currentFrameIndex = currentFrameIndex;
            InitCommand();
        }
        private void InitCommand()
        {
            // Passing AfterExecCmd lets the inner command raise events through the same callback
            // as this one.
            _backgroundCommand = new BasicTextBackgroundCommand(_clipContent, _srcEditProperties, _desEditProperties, AfterExecCmd);
        }
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // Null-conditional call, although the constructor always assigns the inner command
            // before this can run.
            _backgroundCommand?.AfterExecuteCmd();

            var seekTime = _clipContent.BeginTime;

            if (!_firstExecute)
            {
                // Seeks without the second flag set, and only on redo or undo.
                PreviewSeek(seekTime, false);
                await SetSelection();
                await UpdatePreviewEdit(seekTime, _clipContent.ID, false, true);
                await RefreshHtmlObjectEdit(_clipContent);
            }
            else 
            {
                // On the first run the clip is not reselected and the preview is not moved; only a
                // screenshot of the current frame is taken.
                await TakePlayViewScreenshot(_currentFrameIndex);
            }
            await UpdatePropertyEdit();
       
            // Set after all awaits, so overlapping calls could still see it as true.
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            var propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_clipContent),
          
            };
            // Passes !_firstExecute, so the first run sends false and later runs send true.
            await UpdatePropertyEdit(propertyEdits, !_firstExecute);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = new CommandModel();

            result.Combine(_backgroundCommand.Execute(), true);

            return result;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = new CommandModel();

            result.Combine(_backgroundCommand.UnExecute(), true);
            return result;
        }

        private async Task SetSelection()
        {
            Selections.Clear();

            Selections.Add(new SelectedOperEntity(_clipContent));

            // Raises ChangeTextSelected with the list that now holds only this clip.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.ChangeTextSelected, EventData = Selections });
        }

        #endregion
    }
}
