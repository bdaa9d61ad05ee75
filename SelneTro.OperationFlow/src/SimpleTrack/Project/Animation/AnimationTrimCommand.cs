/*
 * Wraps one TrimAnimationCommand for undo and redo, building it in the constructor from the clip
 * and the left and right edge changes. Execute and UnExecute only forward to that inner command
 * and merge its CommandModel into a fresh result. After either one, AfterExecuteCmd refreshes the
 * project and lets the inner command notify. It then sends a Trim notification and a RefreshSeek
 * with the same seek time, and makes the clip the sole selection. The selection object is created
 * after InitCommand, so it exists before any AfterExecuteCmd call.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using SelneTro.Communication;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    /// <summary>
    /// Wraps one trim command and, after it runs, seeks to the edge that moved and selects the
    /// clip.
    /// </summary>
    class AnimationTrimCommand : BaseCommand
    {
        AddClipContent _clipContent;
        Action<SelneTro.Models.OperationFlow.ProjectOperEntity> _afterExecCmd;
        string _executeType;
        int _leftChanged;
        int _rightChanged;
        TrimAnimationCommand _trimAnimationCommand;
        SelectionEneity _selectionEneity;
        /// <summary>
        /// Recomputed on every AfterExecuteCmd, so its starting value of 0 is never sent.
        /// </summary>
        private int _seekTime = 0;
        public AnimationTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<SelneTro.Models.OperationFlow.ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;

            this.InitCommand();

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            //刷新工程数据
            this.RefreshProject();

            this._trimAnimationCommand?.AfterExecuteCmd();

            //seek帧

            _seekTime = -1;
            // The seek time stays -1 when neither edge changed. When both changed, the right check
            // runs last and wins: left 5 and right -3 seek to EndTime. The times are read from the
            // clip when this runs, after the inner command has notified.
            if (this._leftChanged != 0)
            {
                _seekTime = _clipContent.BeginTime;
            }

            if (this._rightChanged != 0)
            {
                _seekTime = _clipContent.EndTime;
            }
           
            var notifyModel = new ProjectOperEntity { Status = ProjectOperStatus.Trim, ClipContent = _clipContent, SeekTime = _seekTime };

            _afterExecCmd?.Invoke(notifyModel);

            //seek帧
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.RefreshSeek, SeekTime = _seekTime });

            //设置选区
            this.SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            this._trimAnimationCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// The execute type is never set here, unlike the other commands, and AfterExecuteCmd does
        /// not read it.
        /// </summary>
        public override CommandModel Execute()
        {
            CommandModel cmdResult = new CommandModel();

            if (this._trimAnimationCommand != null)
            {
                CommandModel temp = _trimAnimationCommand.Execute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }
 
        public override CommandModel UnExecute()
        {
            CommandModel cmdResult = new CommandModel();

            if (this._trimAnimationCommand != null)
            {
                CommandModel temp = _trimAnimationCommand.UnExecute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }

        private void InitCommand()
        {
            // Records the trim as a user operation before the command is built; a null clip or
            // material is tolerated here.
            this.RecodeOperate(this._clipContent?.RawModel);
            // The inner command is built once and reused, so every redo replays the same edge
            // changes.
            _trimAnimationCommand = new TrimAnimationCommand(_clipContent, _leftChanged, _rightChanged, _afterExecCmd);
        }
        private void RecodeOperate(MaterialModel material)
        {
            // Skipped with no error when no user-operation recorder is set.
            _userOperate?.GeneralOperate("trim", $"Animation Trim:{material?.FileName}");
        }

        private void SetSelection()
        {
            // Clearing first leaves the trimmed clip as the only selected item.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}
