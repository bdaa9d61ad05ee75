/*
 * Trims a text clip's start and/or end as an undoable step by wrapping a TrimTextCommand. At
 * construction it records the trim through the inherited user-operation recorder, when one is set.
 * After each run it picks a seek time from the edge that changed, tells listeners the clip changed
 * and the drag ended, and then reselects the clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class TextTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private int _leftChanged;
        private int _rightChanged;
        TrimTextCommand _trimTextCommand;
        SelneTro.Models.OperationFlow.SelectionEneity _selectionEneity;
        int _seekTime;
        public TextTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelneTro.Models.OperationFlow.SelectionEneity();
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _trimTextCommand?.AfterExecuteCmd();

            // The seek time stays -1 when neither edge moved. A left change seeks to BeginTime and
            // a right change to EndTime; when both changed, the end wins. For example, left 10 and
            // right 0 seeks to BeginTime.
            _seekTime = -1;
            if (_leftChanged!=0)
            {
                _seekTime = _clipContent.BeginTime;
            }
            if (_rightChanged!=0)
            {
                _seekTime = _clipContent.EndTime;
            }
            ProjectOperEntity operEntity = new ProjectOperEntity() { Status = ProjectOperStatus.TextClipChanged,
                ClipContent = _clipContent,
                SeekTime= _seekTime
            };
            _afterExecCmd?.Invoke(operEntity);

            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EndMoveTextClip, SeekTime = _seekTime });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimTextCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            CommandModel result = new CommandModel();
            if (_trimTextCommand != null)
            {
                CommandModel model = _trimTextCommand.Execute();
                result.Combine(model);
            }
            return result;
        }

        public override CommandModel UnExecute()
        {
            CommandModel result = new CommandModel();
            if (_trimTextCommand != null)
            {
                CommandModel model = _trimTextCommand.UnExecute();
                result.Combine(model);
            }
            return result;
        }

        private void InitCommand()
        {
            // The operation is recorded once, at construction, before any Execute.
            RecodeOperate(_clipContent?.RawModel);
            _trimTextCommand = new TrimTextCommand(_clipContent, _leftChanged, _rightChanged, _afterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            // The material must be non-null because its FileName is part of the recorded message.
            _userOperate?.GeneralOperate("trim", "Text Trim:" + material.FileName, false);
        }

        private void SetSelection()
        {
            // Clearing first leaves the trimmed clip as the only entry in the published selection.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.Selection, Selection = _selectionEneity });
        }
    }
}
