/*
 * Moves one media clip to a new index as a single undoable step, together with the transition and
 * text or animation changes that the move requires. While the command is being built, it collects
 * delete commands for the transitions touching the moved clip and its destination neighbour, plus
 * update or delete commands for text and animation items that TrackLogic reports as affected by
 * the move. Execute removes the transitions, moves the clip, adjusts text and animations, and then
 * recomputes transition indexes and all video transitions. UnExecute undoes the same children with
 * transitions last. AfterExecuteCmd forwards to the children in an order that depends on the last
 * run, then seeks to the moved clip and selects it.
 */
using System;
using System.Collections.Generic;
using SelneTro.Models.Model;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class MediaMoveCommand : BaseCommand
    {
        AddClipContent _clipContent;
        int _toIndex;
        /// <summary>
        /// Index the clip had before the move. It is captured in the constructor because
        /// clipContent.Index may change once the move runs, and it is needed both to choose the
        /// neighbouring transition and to ask TrackLogic which text items shift.
        /// </summary>
        int _srcIndex;
        System.Action<ProjectOperEntity> _afterExecCmd;
        String _executeType;
        MoveMediaCommand _moveMediaCommand;
        List<DeleteTransitionCommand> _lstDeleteTransitionCommand;
        List<UpdateTextAnimationBeginEndTimeCommand> _lstUpdateTextAnimationCommand;
        List<DeleteTextCommand> _lstDeleteTextCommand;
        List<DeleteAnimationCommand> _lstDeleteAnimationCommand;
        int _transitionEndTime;
        SelectionEneity _selectionEneity;
        int _seekTime;

        public MediaMoveCommand(AddClipContent clipContent, int toIndex, System.Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _toIndex = toIndex;
            _srcIndex = clipContent.Index;
            _afterExecCmd = afterExecCmd;

            _transitionEndTime = _clipContent.BeginTime;

            // Every child command is created here, against the timeline as it stands before the
            // move, and reused on each redo and undo.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        #region override

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // After a redo, notifications go in the same order the children ran, except that the
            // move is reported last. After an undo, the move is reported first and transitions
            // last, mirroring UnExecute.
            if (_executeType == "Execute")
            {
                foreach (var cmd in _lstDeleteTransitionCommand)
                {
                    if (cmd == null)
                        continue;
                    cmd.AfterExecuteCmd();
                }

                foreach (var cmd in _lstUpdateTextAnimationCommand)
                {
                    if (cmd == null)
                        continue;
                    cmd.AfterExecuteCmd();
                }

                foreach (var cmd in _lstDeleteTextCommand)
                {
                    if (cmd == null)
                        continue;
                    cmd.AfterExecuteCmd();
                }

                foreach (var cmd in _lstDeleteAnimationCommand)
                {
                    if (cmd == null)
                        continue;
                    cmd.AfterExecuteCmd();
                }

                _moveMediaCommand?.AfterExecuteCmd();
            }
            else
            {
                _moveMediaCommand?.AfterExecuteCmd();

                foreach (var cmd in _lstUpdateTextAnimationCommand)
                {
                    cmd?.AfterExecuteCmd();
                }

                foreach (var cmd in _lstDeleteTextCommand)
                {
                    cmd?.AfterExecuteCmd();
                }

                foreach (var cmd in _lstDeleteAnimationCommand)
                {
                    cmd?.AfterExecuteCmd();
                }

                foreach (var cmd in _lstDeleteTransitionCommand)
                {
                    cmd?.AfterExecuteCmd();
                }
            }

            // The seek point is recomputed on every run from the clip's current position, so redo
            // and undo each land on where the clip now sits.
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UPDATE_CLIP, ClipContent = _clipContent, SeekTime = _seekTime }); // 先刷新播放器，刷新时间轴
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SYNC_CURRENT_POINT, SeekTime = _seekTime });
            SetSelection();

        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _lstDeleteTransitionCommand)
            {
                cmd?.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstUpdateTextAnimationCommand)
            {
                cmd?.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstDeleteTextCommand)
            {
                cmd?.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstDeleteAnimationCommand)
            {
                cmd?.AfterCPPCmd(msg);
            }

            _moveMediaCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            var cmds = new CommandModel();
           
            
            // Transitions are deleted before the move so that none still refers to the old
            // neighbour order while the clip changes position.
            foreach (var cmd in _lstDeleteTransitionCommand)
            {
                var cmd1 = cmd.Execute();
                cmds.Combine(cmd1);
            }

            if (_moveMediaCommand != null)
            {
                var cmd2 = _moveMediaCommand.Execute();
                cmds.Combine(cmd2);
            }

            foreach (var cmd in _lstUpdateTextAnimationCommand)
            {
                var cmd1 = cmd.Execute();
                cmds.Combine(cmd1);
            }

            foreach (var cmd in _lstDeleteTextCommand)
            {
                var cmd1 = cmd.Execute();
                cmds.Combine(cmd1);
            }

            foreach (var cmd in _lstDeleteAnimationCommand)
            {
                var cmd1 = cmd.Execute();
                cmds.Combine(cmd1);
            }

            // Both recomputations run after all children, so transition indexes and video
            // transitions reflect the final order. Their results are merged into the same
            // CommandModel.
            UpdateTransitionRelationIndex();

            cmds.Combine(UpdateAllVideoTransition());

            return cmds;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            var cmds = new CommandModel();

            // Undo order is the reverse of Execute for the transitions: the clip goes back to its
            // source index first, and the deleted transitions are restored only after the text and
            // animation items.
            if (_moveMediaCommand != null)
            {
                var cmd2 = _moveMediaCommand.UnExecute();
                cmds.Combine(cmd2);
            }

            foreach (var cmd in _lstUpdateTextAnimationCommand)
            {
                var cmd1 = cmd.UnExecute();
                cmds.Combine(cmd1);
            }

            foreach (var cmd in _lstDeleteTextCommand)
            {
                var cmd1 = cmd.UnExecute();
                cmds.Combine(cmd1);
            }

            foreach (var cmd in _lstDeleteAnimationCommand)
            {
                var cmd1 = cmd.UnExecute();
                cmds.Combine(cmd1);
            }

            foreach (var cmd in _lstDeleteTransitionCommand)
            {
                var cmd1 = cmd.UnExecute();
                cmds.Combine(cmd1);
            }
            
            UpdateTransitionRelationIndex();

            cmds.Combine(UpdateAllVideoTransition());

            return cmds;
        }
        #endregion


        void InitCommand()
        {
            _moveMediaCommand = new MoveMediaCommand(_clipContent, _toIndex, _afterExecCmd);
            InitTransitionCommand();
            InitTextAnimationCommand();
        }

        /// <summary>
        /// Looks up the clip that currently sits at the destination index. Because it is called
        /// while the command is being built, this is the neighbour before the move.
        /// </summary>
        AddClipContent GetTargetClip()
        {
            using(var logicMedia = new MediaLogic())
            {
                return logicMedia.FindByIndex(_toIndex);
            }
        }

        void InitTransitionCommand()
        {
            _lstDeleteTransitionCommand = new List<DeleteTransitionCommand>();
            var lstTransition = new List<AddTransitionContent>();
            using (var logicTransition = new TransitionLogic())
            {
                // A transition found with the clip's ID as the first argument, and one found with
                // it as the second argument, are both collected, so the moved clip keeps no
                // transition on either side.
                var t = logicTransition.FindTransition(_clipContent.ID, "");
                if (t != null)
                {
                    lstTransition.Add(t);
                }

                t = logicTransition.FindTransition("", _clipContent.ID);
                if (t != null)
                {
                    lstTransition.Add(t);
                }


                var clip = GetTargetClip();
                // When moving earlier (for example from index 4 to 1), the transition looked up
                // with the destination clip's ID as the second argument is also removed. When
                // moving later or to the same index, the one with that ID as the first argument is
                // removed. Contains prevents a transition that was already collected from getting
                // two delete commands.
                if (clip != null && _toIndex < _srcIndex) // 往前移
                {
                    t = logicTransition.FindTransition("", clip.ID);
                    if ( t != null && !lstTransition.Contains(t))
                    {
                        lstTransition.Add(t);
                    }
                }
                else if (clip != null)
                {
                    t = logicTransition.FindTransition(clip.ID, "");
                    if (t != null && !lstTransition.Contains(t))
                    {
                        lstTransition.Add(t);
                    }
                }

                foreach (var item in lstTransition)
                {
                    _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(item, _afterExecCmd));
                }
            }
        }


        void FindUpNextTransition(AddClipContent clipContent, List<AddTransitionContent> lstTransition, TransitionLogic transLogic)
        {
            var t = transLogic.FindTransition(_clipContent.ID, "");
            if (t != null)
            {
                lstTransition.Add(t);
                _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(t, _afterExecCmd));
            }

            t = transLogic.FindTransition("", _clipContent.ID);
            if (t != null && !lstTransition.Contains(t))
            {
                lstTransition.Add(t);
                _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(t, _afterExecCmd));
            }
        }

        void InitTextAnimationCommand()
        {
            _lstUpdateTextAnimationCommand = new List<UpdateTextAnimationBeginEndTimeCommand>();
            _lstDeleteTextCommand = new List<DeleteTextCommand>();
            _lstDeleteAnimationCommand = new List<DeleteAnimationCommand>();

            var _updateTextAnimations = new List<TextAnimationEntity>();
            using (var logicTrack = new TrackLogic())
            {
                // TrackLogic decides, from the source and destination indexes, which text and
                // animation items change; this method only turns its answers into commands.
                _updateTextAnimations = logicTrack.FindTextAnimationChangeByMoveMedia(_srcIndex, _toIndex);
            }

            _updateTextAnimations.ForEach(t =>
            {
                // UPDATE_TIME entries become time updates with the new begin and end. DELETE
                // entries become a text or animation delete depending on the raw material type,
                // and any other type or action produces no command.
                if (t.Action == TextAnimationAction.UPDATE_TIME)
                {
                    _lstUpdateTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.DELETE)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstDeleteTextCommand.Add(new DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstDeleteAnimationCommand.Add(new DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        void UpdateTransitionRelationIndex()
        {
            using (var logicTransition = new TrackLogic())
            {
                logicTransition.UpdateTransitionRelationIndex();
            }
        }

        void SetSelection()
        {
            // The selection is rebuilt on each run so that it holds only the moved clip.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SELECTION_CHANGED, Selection = _selectionEneity });
        }

        CommandModel UpdateAllVideoTransition()
        {
            using (var logicTransition = new TransitionLogic())
            {
                return logicTransition.UpdateAllVideoTransition();
            }
        }
    }
}
