/*
 * Wraps BasicTemplateTextBackgroundCommand and adds preview and property-panel updates. Execute
 * and UnExecute only delegate to the inner command and merge its result. AfterExecuteCmd picks its
 * UI work from _firstExecute. The first run captures a screenshot of the current frame. Later
 * runs, meaning redo and undo, seek the preview to the clip start, reselect the clip and refresh
 * its preview and HTML edit overlay. The inner command shares this command's AfterExecCmd
 * callback.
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
    public class EditTemplateTextBackgroundCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        private ResizeEditPropertiesModel _desEditProperties;

        private BasicTemplateTextBackgroundCommand _backgroundCommand;
        /// <summary>
        /// The frame to screenshot; it is used only on the first run.
        /// </summary>
        private readonly int _currentFrameIndex;
        /// <summary>
        /// Stays true until the first AfterExecuteCmd reaches its end. It chooses the branch below
        /// and the flag passed to UpdatePropertyEdit.
        /// </summary>
        private bool _firstExecute = true;
        #region method


        public EditTemplateTextBackgroundCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            InitCommand();
            _currentFrameIndex = currentFrameIndex;

        }
        private void InitCommand()
        {
            // Built from fields the constructor has already assigned, so those assignments must
            // come before this call.
            _backgroundCommand = new BasicTemplateTextBackgroundCommand(_clipContent, _srcEditProperties, _desEditProperties, AfterExecCmd);
        }
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // The inner command's own AfterExecuteCmd refreshes the project a second time.
            _backgroundCommand?.AfterExecuteCmd();

            // The clip's begin time as it stands after the change is the point the preview seeks
            // to.
            var seekTime = _clipContent.BeginTime;

            if (!_firstExecute)
            {
                PreviewSeek(seekTime, false);
                await SetSelection();
                await UpdatePreviewEdit(seekTime, _clipContent.ID, false, true);
                await RefreshHtmlObjectEdit(_clipContent);
            }
            else
            {
                await TakePlayViewScreenshot(_currentFrameIndex);
            }
            // Runs in both branches. The flag passed on is false on the first run and true
            // afterwards.
            await UpdatePropertyEdit();

            // Cleared only after the awaited steps complete. The method is async void, so the
            // caller does not wait for this.
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            var propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_clipContent),
          
            };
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

   

        #endregion

        /// <summary>
        /// Replaces any existing selection with this clip alone, then raises ChangeTextSelected
        /// with the selection list as its data.
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();

            Selections.Add(new SelectedOperEntity(_clipContent));

            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.ChangeTextSelected, EventData = Selections });
        }
    }
}
