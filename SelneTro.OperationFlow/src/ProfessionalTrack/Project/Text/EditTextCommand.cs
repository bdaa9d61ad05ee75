/*
 * Undoable edit of a text clip's properties. It always wraps a BasicEditTextCommand, and adds a
 * background resize command when both the old and new properties carry a ResizeModel. Execute and
 * UnExecute run the inner commands in the same order and merge their command models.
 * AfterExecuteCmd refreshes the project and forwards to the inner commands. On the first run it
 * only takes a screenshot at the given frame; on later runs (undo or redo) it seeks to the clip,
 * reselects it and refreshes the preview. Every run ends by pushing the clip's property edit.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    /// <summary>
    /// 编辑文本
    /// </summary>
    class EditTextCommand : BaseCommand
    {
        private AddClipContent _clipContent = null;
        private readonly int _currentFrameIndex;
        private TextEditPropertiesModel _srcEditProperties = null;
        private TextEditPropertiesModel _desEditProperties = null;
        private int _seekTime = 0;
        private BasicEditTextCommand _textEditCommand = null;
        private BaseCommand _textBackgroundCommand = null;
        /// <summary>
        /// True until the end of the first AfterExecuteCmd; it separates the initial edit from
        /// later undo and redo passes.
        /// </summary>
        private bool _firstExecute = true;
        public EditTextCommand(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties,
            System.Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            InitCommand();
            _currentFrameIndex = currentFrameIndex;
        }


        private void InitCommand()
        {
            _textEditCommand = new BasicEditTextCommand(_clipContent, _srcEditProperties, _desEditProperties, AfterExecCmd, false);
            // The background command exists only when both ResizeModels are present and the raw
            // material is a media text template or video text; otherwise it stays null and every
            // call to it is skipped through ?.
            if (_srcEditProperties.ResizeModel != null && _desEditProperties.ResizeModel != null)
            {
                if (_clipContent.RawModel.IsMediaTextTemplate())
                {
                    _textBackgroundCommand = new BasicTemplateTextBackgroundCommand(_clipContent, _srcEditProperties.ResizeModel, _desEditProperties.ResizeModel, AfterExecCmd);
                }
                else if (_clipContent.RawModel.IsVideoText())
                {
                    _textBackgroundCommand = new BasicTextBackgroundCommand(_clipContent, _srcEditProperties.ResizeModel, _desEditProperties.ResizeModel, AfterExecCmd);
                }
            }
        }

        /// <summary>
        /// The method is async void, so the caller cannot await it, and the steps after the first
        /// await run after it has returned.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _textEditCommand?.AfterExecuteCmd();
            _textBackgroundCommand?.AfterExecuteCmd();

            // The clip's begin time is read on every pass, so undo and redo seek to wherever the
            // clip currently starts.
            _seekTime = _clipContent.BeginTime;

            if (!_firstExecute)
            {
                PreviewSeek(_seekTime, false);
                await SetSelection();
            }

            if (_firstExecute)
            {
                // On the first run there is no seek or reselection; only a screenshot of the frame
                // passed to the constructor is taken.
                await TakePlayViewScreenshot(_currentFrameIndex);
            }
            else
            {
                await UpdatePreviewEdit(_seekTime, _clipContent.ID, false, true);
            }

            await UpdatePropertyEdit(_clipContent);

            // Cleared last, so UpdatePropertyEdit receives false on the first run and true on
            // every later one.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg) { }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmdModel = new CommandModel();
            cmdModel.Combine(_textEditCommand.Execute());
            cmdModel.Combine(_textBackgroundCommand?.Execute());
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmdModel = new CommandModel();
            // Undo runs the text edit before the background, in the same order as Execute.
            cmdModel.Combine(_textEditCommand.UnExecute());
            cmdModel.Combine(_textBackgroundCommand?.UnExecute());
            return cmdModel;
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // Publishes the refreshed Selections list, holding just this clip, as an
            // OperationSelected event.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.OperationSelected,
                EventData = Selections,
            });
        }

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var propertyEdits = new List<PropertyEditEntity>() { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(propertyEdits, !_firstExecute);
        }
    }
}
