/*
 * Resets a text clip by running two inner commands. A BasicEditTextCommand in reset mode copies
 * the clip's play and full-screen files back into the cache. A BasicTextBackgroundCommand moves
 * the clip from its current resize properties to a newly constructed ResizeEditPropertiesModel.
 * Both inner commands are built once in the constructor, so the resize source is captured at that
 * point. AfterExecuteCmd refreshes the preview and the property panel, and it seeks and reselects
 * only after the first run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.Helper;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    class ResetTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private TextEditPropertiesModel _srcEditProperties;
        private TextEditPropertiesModel _desEditProperties;
        /// <summary>
        /// Set on each AfterExecuteCmd: the current frame index on the first run, and the clip's
        /// begin time afterwards.
        /// </summary>
        private int _seekTime;
        private BasicTextBackgroundCommand _backgroundCommand;
        private BasicEditTextCommand _textEditCommand;
        private int _currentFrameIndex;
        private bool _firstExecute = true;
        public ResetTextCommand(int currentFrameIndex , AddClipContent clipContent, TextEditPropertiesModel srcEditProperties,
            TextEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _currentFrameIndex = currentFrameIndex;
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            InitCommand();
        }



        private void InitCommand()
        {
            // The final true puts the text command in reset mode for Execute only.
            _textEditCommand = new BasicEditTextCommand(_clipContent, _srcEditProperties, _desEditProperties, AfterExecCmd, true);

            // Snapshot of the clip's resize state at construction; UnExecute returns to it.
            var srcResizeEditProperties = ClipHelper.GetProperty(_clipContent);
            // A newly constructed model is the target state of the reset.
            var desResizeEditProperties = new ResizeEditPropertiesModel();
            _backgroundCommand = new BasicTextBackgroundCommand(_clipContent, srcResizeEditProperties, desResizeEditProperties, AfterExecCmd);
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
     
            _seekTime = _currentFrameIndex;
            if (!_firstExecute)
            {
                _seekTime = _clipContent.BeginTime;
                PreviewSeek(_seekTime, false);
                await SetSelection();
                   
            }

            // Runs on every call, unlike the seek and selection above.
            await UpdatePreviewEdit(_seekTime, _clipContent.ID, false, true);

            await UpdatePropertyEdit(_clipContent);

            _firstExecute = false;

        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = new CommandModel();

            // The background command runs first and its CommandModel is not merged. Only the text
            // edit's result is returned.
            _backgroundCommand.Execute();

            result.Combine(_textEditCommand.Execute(), true);

            return result;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = new CommandModel();

            // Same order as Execute, background first and then text. On undo the text command
            // writes the source HTML, because its reset flag applies only to Execute.
            _backgroundCommand.UnExecute();

            result.Combine(_textEditCommand.UnExecute(), true);

            return result;
        }

        private async Task SetSelection()
        {
            Selections.Clear();
       
            Selections.Add(new SelectedOperEntity(_clipContent));

            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.ChangeTextSelected, EventData = Selections });
        }


        #region Helper

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(clipContent),
          
            };
            // Always passes true, whereas the background edit commands pass false on their first
            // run.
            await UpdatePropertyEdit(propertyEdits, true);
        }

     
        #endregion
    }
}
