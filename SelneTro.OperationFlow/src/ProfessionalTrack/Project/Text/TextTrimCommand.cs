/*
 * Trims a text clip's left and/or right edge by given amounts as one undoable step. It wraps a
 * basic trim command and logs a user operation at construction. Execute and UnExecute run the
 * basic command and append a placeholder. Afterward the preview seeks to the edited edge, and the
 * selection, preview edit and property panel are refreshed for the clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    internal class TextTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _leftChanged;
        private int _rightChanged;
        private BasicTrimTextCommand _trimTextCommand;
        private int _seekTime;

        public TextTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            InitCommand();
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            _trimTextCommand?.AfterExecuteCmd();
            // The seek time stays -1 when neither side changed. If both changed, the right edge
            // wins because its check runs second, e.g. left 5 and right 10 seek to EndTime.
            _seekTime = -1;
            if (_leftChanged != 0)  //更改左侧
            {
                // BeginTime and EndTime are read after RefreshProject and the sub-command's
                // notification have run.
                _seekTime = _clipContent.BeginTime;
            }
            if (_rightChanged != 0) //更改右侧
            {
                _seekTime = _clipContent.EndTime;
            }
            PreviewSeek(_seekTime, true, LimitUpgradeAction.OperTextRight);
            await SetSelection();
            await UpdatePreviewEdit(_seekTime, _clipContent.ID);
            await UpdatePropertyEdit();
        }

        private async Task UpdatePropertyEdit()
        {
            var lstPropertyEdit = new List<PropertyEditEntity>() { new PropertyEditEntity(_clipContent) };
            await UpdatePropertyEdit(lstPropertyEdit);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimTextCommand != null)
            {
                var cmd = _trimTextCommand.Execute();
                stCmd.Combine(cmd);
            }
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimTextCommand != null)
            {
                var cmd = _trimTextCommand.UnExecute();
                stCmd.Combine(cmd);
            }
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        private void InitCommand()
        {
            // The operation is logged once, when the command is built, not on each execute or
            // undo.
            RecodeOperate(_clipContent?.RawModel);
            _trimTextCommand = new BasicTrimTextCommand(_clipContent, _leftChanged, _rightChanged, AfterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            // Records a "trim" entry labelled with the material's file name, and is skipped when
            // UserOperate is null.
            UserOperate?.GeneralOperate("trim", "Text Trim:" + material.FileName, false);
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // Publishes the updated selection to the timeline through the callback as a
            // LoadTimelineSelectionEvent.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.LoadTimelineSelectionEvent,
                EventData = this.Selections
            });
        }
    }
}
