/*
 * Moves a text clip to a new time, and possibly to another track, as one undoable step. It
 * combines an optional new-track command, the inner move command and follow-up commands for the
 * clips the move overlaps. An empty destination track id means a new track; its id is resolved
 * before the move command and the overlap query are built. After either run, AfterExecuteCmd
 * notifies listeners about the track change, refreshes the player at the clip's begin time and
 * reselects the moved clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class TextMoveCommand : BaseCommand
    {
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AddClipContent _clipContent;
        private int _destTime;
        private string _desTrackId;
        private MoveTextCommand _moveTextCommand;
        List<BaseCommand> _lstCommand;
        private TrackAddCommand _addTrackCommand;
        string _srcTrack;
        /// <summary>
        /// Reused for every selection notification and cleared each time, so it holds only this
        /// clip.
        /// </summary>
        SelneTro.Models.OperationFlow.SelectionEneity _selectionEneity;
        int _seekTime;
        public TextMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _afterExecCmd = afterExecCmd;
            _desTrackId = desTrackId;
            // The source track is captured before anything runs so the notifications can name the
            // track the clip came from.
            _srcTrack = _clipContent.TrackID;
            InitCommand();
            _selectionEneity = new SelneTro.Models.OperationFlow.SelectionEneity();
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            ProjectOperEntity operEntity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.MoveingBetweenTrack,
                ClipContent = _clipContent
            };
            // Follow-up callbacks run first in both directions.
            foreach (BaseCommand cmd in _lstCommand)
            {
                cmd.AfterExecuteCmd();
            }
            // After Execute the track callbacks run before the notification, whose Tag is the
            // source track; after UnExecute the Tag is the destination track and the track
            // callbacks follow it.
            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                operEntity.Tag = _srcTrack;

                _afterExecCmd?.Invoke(operEntity);
            }
            else
            {
                operEntity.Tag = _desTrackId;
                _afterExecCmd?.Invoke(operEntity);

                _addTrackCommand?.AfterExecuteCmd();
            }
            // The seek time is read from the clip after the command has run, so it uses whatever
            // begin time the clip holds at that point.
            _seekTime = _clipContent.BeginTime;
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.RefreshPlayer, SeekTime = _seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EndMoveTextClip ,SeekTime =_seekTime});
            SetSelection();
        }

        /// <summary>
        /// Forwards the message to the follow-up commands first and then to the track command.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (BaseCommand cmd in _lstCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            _addTrackCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel result = new CommandModel();
            // The new track is created before the clip is moved onto it.
            if (_addTrackCommand != null)
            {
                CommandModel model = _addTrackCommand.Execute();
                result.Combine(model);
            }
            {
                CommandModel model = _moveTextCommand.Execute();
                result.Combine(model);
            }
            foreach (BaseCommand cmd in _lstCommand)
            {
                CommandModel model = cmd.Execute();
                result.Combine(model);
            }
            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();
            {
                CommandModel model = _moveTextCommand.UnExecute();
                result.Combine(model);
            }
            if (_addTrackCommand != null)
            {
                CommandModel model = _addTrackCommand.UnExecute();
                result.Combine(model);
            }
            // Follow-ups are undone last, in the same forward order in which they were executed.
            foreach (BaseCommand cmd in _lstCommand)
            {
                CommandModel model = cmd.UnExecute();
                result.Combine(model);
            }
            return result;
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();

            InitTrackCommand();

            // Receives the resolved destination id, so a move to a new track targets that track's
            // id rather than an empty string.
            _moveTextCommand = new MoveTextCommand(_clipContent, _destTime, _desTrackId, _afterExecCmd);

            FindTrimAndDeleteClipByMove();

        }
        /// <summary>
        /// 获取当文字移动到另外一个轨道上时所需要处理的部分
        /// </summary>
        private void FindTrimAndDeleteClipByMove()
        {
            // The query takes the clip, the destination time and the destination track. Results
            // are grouped as in the add path: per-clip time updates, one grouped title delete and
            // per-clip animation deletes.
            using (TrackLogic logic = new TrackLogic())
            {
                List<TextAnimationEntity> lstEntity = logic
                    .FindTrimAndDeleteClipByMove(_clipContent, _destTime, _desTrackId);

                //文字需要更新的效果动画个数
                lstEntity.FindAll(t => t.Action == TextAnimationAction.UPDATE)
                    .ForEach(entity =>
                    {
                        _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(
                            entity.ClipContent,
                            entity.BeginTime, entity.EndTime, _afterExecCmd
                            ));
                    });
                //需要删除的文字个数
                List<AddClipContent> lstDeleteText = lstEntity
                    .Where(item => item.ClipContent.RawModel._Type == MaterialType.TITLE &&
                    item.Action == TextAnimationAction.DELETE)
                    .Select(item => item.ClipContent)
                    .ToList();
                // The grouped text delete is added only when at least one title clip must go.
                if (lstDeleteText.Count > 0)
                {
                    _lstCommand.Add(new TextDeleteCommand(lstDeleteText, _afterExecCmd));
                }

                //文字需要删除的效果动画个数
                List<AddClipContent> lstDeleteAnimation = lstEntity
                    .Where(item => item.ClipContent.RawModel._Type == MaterialType.ANIMATION &&
                    item.Action == TextAnimationAction.DELETE)
                    .Select(item => item.ClipContent)
                    .ToList();
                lstDeleteAnimation.ForEach(clipContent =>
                {
                    _lstCommand.Add(new DeleteAnimationCommand(clipContent, _afterExecCmd));
                });
            }
        }

        private void InitTrackCommand()
        {
            // A non-empty destination names an existing track, so no track command is created.
            if (!string.IsNullOrEmpty(_desTrackId))
            {
                return;
            }

            int level = -1;
            using (TrackLogic logic = new TrackLogic())
            {
                // The new track goes on top: with 2 tracks the level is 3 and the id becomes
                // "Track3".
                level = logic.GetTrackCount() + 1;

                _addTrackCommand = new TrackAddCommand(_afterExecCmd);
            }
            _desTrackId = $"Track{level}";
        }
        private void SetSelection()
        {
            // Clearing first leaves the moved clip as the only entry in the published selection.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.Selection, Selection = _selectionEneity });
        }
    }
}
