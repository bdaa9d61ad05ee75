/*
 * Trims the edges of an effect clip as one undoable command. A single BasicTrimAnimationCommand is
 * built at construction, after the trim is logged as a user operation. Execute and UnExecute
 * replay it and then add a placeholder. Because neither records a direction, AfterExecuteCmd does
 * the same work after undo as after execute: it notifies the trim, seeks to the changed edge,
 * selects the clip and refreshes the preview edit and the property panel.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Translation;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// 打断特效
    /// </summary>
    class AnimationTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;

        /// <summary>
        /// Per-edge change amounts; only whether each one is zero is used here, to pick the seek
        /// target.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;

        private BasicTrimAnimationCommand _trimAnimationCommand;

        /// <summary>
        /// Written by CalcSeekTime just before each seek, not at construction.
        /// </summary>
        private int _seekTime;

        public AnimationTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;

            InitCommand();
        }

        /// <summary>
        /// async void: the caller continues before selection and property updates finish.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _trimAnimationCommand?.AfterExecuteCmd();
            // Runs after the trim has been notified, so the clip's current BeginTime and EndTime
            // are read.
            CalcSeekTime();
            // When neither edge changed, -1 is passed on as the seek time; true also updates the
            // total length.
            PreviewSeek(_seekTime, true, LimitUpgradeAction.TrimEnd);
            await SetSelection();
            await UpdatePreviewEdit(_seekTime, _clipContent.ID);
            await UpdatePropertyEdit();
        }

        /// <summary>
        /// -1 means neither edge changed; when both changed the right edge wins because it is
        /// assigned last.
        /// </summary>
        private void CalcSeekTime()
        {
            // Example: leftChanged 5 and rightChanged 0 gives BeginTime; leftChanged 5 and
            // rightChanged -3 gives EndTime.
            _seekTime = -1;
            if (_leftChanged != 0)
            {
                _seekTime = _clipContent.BeginTime;
            }
            if (_rightChanged != 0)
            {
                _seekTime = _clipContent.EndTime;
            }
        }

        /// <summary>
        /// Sends the single trimmed clip to the base refresh with reload on.
        /// </summary>
        private async Task UpdatePropertyEdit()
        {
            var lstPe = new System.Collections.Generic.List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_clipContent)
            };
            await UpdatePropertyEdit(lstPe, true);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimAnimationCommand != null)
            {
                CommandModel comd = _trimAnimationCommand.Execute();
                CommandModelExtension.Combine(stCmd, comd);
            }
            // A placeholder is appended after the trim, and again after undo in UnExecute.
            CommandModelExtension.Combine(stCmd, AppendPlaceholder());

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimAnimationCommand != null)
            {
                CommandModel comd = _trimAnimationCommand.UnExecute();
                CommandModelExtension.Combine(stCmd, comd);
            }
            CommandModelExtension.Combine(stCmd, AppendPlaceholder());
            return stCmd;
        }

        private void InitCommand()
        {
            // Logs the trim against the clip's source file name; a missing clip or model logs with
            // an empty name rather than throwing.
            RecodeOperate(_clipContent?.RawModel);
            // Built once; Execute and UnExecute reuse the same sub-command.
            _trimAnimationCommand = new BasicTrimAnimationCommand(_clipContent, _leftChanged, _rightChanged, AfterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            // When the operation-log service is absent, nothing is logged.
            UserOperate?.GeneralOperate("trim", "Animation Trim:" + material?.FileName);
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // When AfterExecCmd is null, awaiting the completed task makes selection a no-op apart
            // from the local list.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SetSelect,
                EventData = Selections
            }) ?? Task.CompletedTask);
        }
    }
}
