/*
 * Wraps one TrimAudioAndEffectCommand that trims an audio clip's edges, and records the operation
 * for usage tracking when built. After each execute or undo it seeks preview to the edge that was
 * edited. _firstExecute marks the first completion: selection change is raised only on later runs,
 * and UpdatePropertyEdit gets false the first time and true afterwards.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    internal class AudioTrimCommand : BaseCommand
    {
        //入参
        private AddClipContent _audioClipContent;
        private int _leftChanged;
        private int _rightChanged;
        /// <summary>
        /// Passed straight to TrimAudioAndEffectCommand; AudioOper.AudioTrim passes false.
        /// </summary>
        private bool _isSplit;

        //trim+特效
        private TrimAudioAndEffectCommand _trimAudioAndEffectCommand;

        private int _seekTime;
        //是否是第一次执行
        private bool _firstExecute = true;

        public AudioTrimCommand(
            AddClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _isSplit = isSplit;

            InitCommand();
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // Seeks to the end when the right edge changed, otherwise to the start. Example:
            // leftChanged 10 with rightChanged 0 seeks to BeginTime.
            _seekTime = _audioClipContent.BeginTime;
            if (_rightChanged != 0)
            {
                _seekTime = _audioClipContent.EndTime;
            }

            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            PreviewSeek(_seekTime, true, LimitUpgradeAction.AudioTrim);
            // The selection event is skipped on the first completion and raised on every later
            // one.
            if (!_firstExecute)
            {
                await SetSelection();
            }
            var lstProperty = new List<PropertyEditEntity>
            {
                new PropertyEditEntity(_audioClipContent)
            };
            // This is the last step, so the flag flips only after both the first-run checks above
            // have used it.
            await UpdatePropertyEdit(lstProperty, _firstExecute ? false : true);
            _firstExecute = false;
        }

        /// <summary>
        /// cpp加载项目回调由子类实现;
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// Emits the trim commands followed by the placeholder.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var jsonCommands = new CommandModel();
            jsonCommands.Combine(_trimAudioAndEffectCommand?.Execute());
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var jsonCommands = new CommandModel();
            jsonCommands.Combine(_trimAudioAndEffectCommand?.UnExecute());
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        /// <summary>
        /// Records the operation here, once per command object, not on each execute or redo.
        /// </summary>
        private void InitCommand()
        {
            RecodeOperate(_audioClipContent.RawModel);
            _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(
                _audioClipContent, _leftChanged, _rightChanged, _isSplit, AfterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            // Both services are null-conditional; with a null material the log text ends after the
            // colon.
            UserOperate?.GeneralOperate("trim", "Music Trim:" + material?.FileName);
            GaService?.RecordBehavior(new MaterialTrimModel());
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_audioClipContent));
            if (AfterExecCmd != null)
                await AfterExecCmd(new ProfessionalTrackEventEntity
                {
                    EventType = ProfessionalTrackEventType.SelectionChange,
                    EventData = Selections
                });
        }
    }
}
