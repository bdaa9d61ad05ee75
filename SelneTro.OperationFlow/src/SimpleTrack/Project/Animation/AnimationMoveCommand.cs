/*
 * Holds two undoable commands for animation clips. AnimationMoveCommand moves one clip to a new
 * time and track: if no destination track is given it adds a track at the end, then builds the
 * move and collects trim and delete commands for clips the moved range overlaps. Its notifications
 * go out in this order: collected commands first, then the move and the track, then seek and
 * selection. DeleteAnimationCommand removes one animation clip through AnimationLogic and adds the
 * same clip back on undo, reporting a delete or an add to match.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Effect;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    class AnimationMoveCommand : BaseCommand
    {
        Action<SelneTro.Models.OperationFlow.ProjectOperEntity> _afterExecCmd;
        string _executeType;
        AddClipContent _clipContent;
        int _destTime;
        string _desTrackId;
        MoveAnimationCommand _moveAnimationCommand;
        private List<BaseCommand> _lstCommand = null;
        TrackAddCommand _addTrackCommand = null;
        string _srcTrack;
        /// <summary>
        /// Built once in the constructor and reused, since SetSelection clears it before each use.
        /// </summary>
        SelectionEneity _selectionEneity;

        public AnimationMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<SelneTro.Models.OperationFlow.ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;
            _desTrackId = desTrackId;
            // Captured from the clip before any command runs. It keeps the source track id, which
            // is sent as the notification tag after a forward move.
            _srcTrack = _clipContent.TrackID;

            this.InitCommand();

            // Created only after InitCommand; SetSelection, its only user, runs later from
            // AfterExecuteCmd.
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            //刷新工程数据
            this.RefreshProject();

            //发送通知
            ProjectOperEntity operEntityPara = new ProjectOperEntity { Status = ProjectOperStatus.Move, ClipContent = _clipContent };

            //先通知更加前  再 后
            //先添加到前面轨道
            foreach (var item in this._lstCommand)
            {
                item.AfterExecuteCmd();
            }

            if (this._executeType == "Execute")
            {
                this._addTrackCommand?.AfterExecuteCmd();

                // After a forward move the tag names the track the clip left. After an undo it
                // names the destination track, which is sent before the added track is announced
                // as removed.
                operEntityPara.Tag = this._srcTrack;
                _afterExecCmd?.Invoke(operEntityPara);
            }
            else
            {
                operEntityPara.Tag = this._desTrackId;
                _afterExecCmd?.Invoke(operEntityPara);

                this._addTrackCommand?.AfterExecuteCmd();
            }

            // Both seek notifications target the clip's BeginTime as it reads at this point.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.Seek, SeekTime = _clipContent.BeginTime });

            //seek帧
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.RefreshSeek, SeekTime = _clipContent.BeginTime });

            //设置选区
            this.SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in this._lstCommand)
            {
                item.AfterCPPCmd(msg);
            }

            this._addTrackCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            CommandModel cmdResult = new CommandModel();

            if (this._addTrackCommand != null)
            {
                CommandModel temp = this._addTrackCommand.Execute();
                cmdResult.Combine(temp);
            }

            // The move runs after any new track exists, so a clip sent to a fresh track has a
            // destination; the overlap commands follow.
            cmdResult.Combine(this._moveAnimationCommand.Execute());

            foreach (var item in this._lstCommand)
            {
                CommandModel temp = item.Execute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }

        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            CommandModel cmdResult = new CommandModel();

            // Undo moves the clip back first, then removes the added track, then replays the
            // collected commands' undos in their forward order.
            cmdResult.Combine(this._moveAnimationCommand.UnExecute());

            if (this._addTrackCommand != null)
            {
                CommandModel temp = this._addTrackCommand.UnExecute();
                cmdResult.Combine(temp);
            }

            foreach (var item in this._lstCommand)
            {
                CommandModel temp = item.UnExecute();
                cmdResult.Combine(temp);
            }

            return cmdResult;
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();

            this.InitTrackCommand();

            // Built after InitTrackCommand so it receives the resolved destination id, which may
            // be a newly generated one; the overlap search that follows uses the same id.
            _moveAnimationCommand = new MoveAnimationCommand(_clipContent, _destTime, _desTrackId, _afterExecCmd);
            this.FindTrimAndDeleteClipByMove();
        }

        private void FindTrimAndDeleteClipByMove()
        {
            AddClipContent clipContent = this._clipContent;
            int destTime = _destTime;
            string trackId = this._desTrackId;

            List<TextAnimationEntity> results;
            using (TrackLogic logic = new TrackLogic())
            {
                results = logic.FindTrimAndDeleteClipByMove(clipContent, destTime, trackId);
            }

            // Each Trim result becomes its own begin/end update. Text deletions share one
            // TextDeleteCommand, and each animation deletion gets its own DeleteAnimationCommand.
            results.FindAll(t => t.Action == TextAnimationAction.Trim).ForEach(item =>
            {
                _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd));
            });

            List<AddClipContent> lstText = results.Where(item => item.ClipContent.RawModel._Type == MaterialType.Text && item.Action == TextAnimationAction.Delete).Select(item => item.ClipContent).ToList();
            if (lstText.Count > 0)
            {
                _lstCommand.Add(new TextDeleteCommand(lstText, _afterExecCmd));
            }

            results.FindAll(t => t.ClipContent.RawModel._Type == MaterialType.Animation && t.Action == TextAnimationAction.Delete).ForEach(item =>
            {
                _lstCommand.Add(new DeleteAnimationCommand(item.ClipContent, _afterExecCmd));
            });
        }

        private void InitTrackCommand()
        {
            // A non-empty id means an existing track is the destination, so no track is added.
            if (!string.IsNullOrEmpty(this._desTrackId))
            {
                return;
            }

            int trackLevel = -1;
            using (TrackLogic logic = new TrackLogic())
            {
                // The new track sits one past the current count: with two tracks, the destination
                // becomes "Track3".
                trackLevel = logic.GetTrackCount() + 1;

                _addTrackCommand = new TrackAddCommand(_afterExecCmd);
            }

            this._desTrackId = $"Track{trackLevel}";
        }


        private void SetSelection()
        {
            // The selection is replaced, not extended, so afterwards it holds only the moved clip.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }

    /// <summary>
    /// The same clip object is passed to DeleteClip on Execute and to AddClip on UnExecute.
    /// </summary>
    class DeleteAnimationCommand: BaseCommand
    {
        AddClipContent _clipContent;
        Action<SelneTro.Models.OperationFlow.ProjectOperEntity> _afterExecCmd;
        string _executeType;
        int _seekFrame;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public DeleteAnimationCommand(AddClipContent clipContent, Action<SelneTro.Models.OperationFlow.ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
            // The seek frame is the clip's begin time at construction and is never refreshed
            // afterwards.
            _seekFrame = clipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            ProjectOperEntity op = new ProjectOperEntity
            {
                Status = ProjectOperStatus.DeleteAnimation,
                ClipContent = _clipContent
            };

            // Before either run, _executeType is null, so the delete status is sent. After
            // UnExecute the clip is back, so an add is reported instead.
            if (_executeType == "UnExecute")
            {
                op.Status = ProjectOperStatus.AddAnimation;
            }
            _afterExecCmd?.Invoke(op);
        }

        /// <summary>
        /// This command has no sub-commands, so there is nothing to forward.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdResult = new CommandModel();

            Delete(cmdResult);
            return cmdResult;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdResult = new CommandModel();

            Recovery(cmdResult);

            return cmdResult;
        }

        private void Recovery(CommandModel stCmd)
        {
            using (SelneTro.ProjectService.TrackOper.Logic.Animation.AnimationLogic logic = new SelneTro.ProjectService.TrackOper.Logic.Animation.AnimationLogic())
            {
                stCmd.Combine(logic.AddClip(_clipContent));
            }
            
        }

        private void Delete(CommandModel stCmd)
        {
            using (SelneTro.ProjectService.TrackOper.Logic.Animation.AnimationLogic logic = new SelneTro.ProjectService.TrackOper.Logic.Animation.AnimationLogic())
            {
                stCmd.Combine(logic.DeleteClip(_clipContent));
            }
        }
    }
}
