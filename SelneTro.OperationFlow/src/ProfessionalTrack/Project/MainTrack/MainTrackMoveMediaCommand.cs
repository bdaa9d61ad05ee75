/*
 * Moves one clip on a track's main sequence to a new time and bundles every follow-on edit into
 * one undoable command. The constructor plans everything up front: a media query lists how each
 * clip shifts, the moved clip gets its own move command and the others get time updates.
 * Transitions touching the moved clip or its target neighbour are deleted, and transitions of the
 * other shifted clips move with them. When slicing is requested, relational segments are deleted,
 * re-timed and re-added. Execute and UnExecute replay these sub-commands in fixed orders, and
 * AfterExecuteCmd refreshes the UI once the work is done.
 */
using SelneTro.Models.JsonModels;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using Size = System.Windows.Size;
using SelneTro.Models;
using SelneTro.Communication;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    /// <summary>
    /// 主轨道移动视频/音频/贴图
    /// </summary>
    public class MainTrackMoveMediaCommand : BaseCommand
    {
        /// <summary>
        /// 添加片段的内容
        /// </summary>
        private readonly AddClipContent _clipContent;
        /// <summary>
        /// 目标片段所在的时间点
        /// </summary>
        private readonly int _toTime;
        /// <summary>
        /// 目标片段所在的索引
        /// </summary>
        private int _toIndex;
        /// <summary>
        /// 移动片段
        /// </summary>
        private BaseCommand _moveCommand;
        /// <summary>
        /// 其他轨道的移动片段命令
        /// </summary>
        private List<UpdateBeginEndTimeCommand> _lstUpdateMainTrackCommand;
        /// <summary>
        /// 删除的转场命令
        /// </summary>
        private List<BaseCommand> _lstDeleteTransitionCommand;
        /// <summary>
        /// 移动的转场命令
        /// </summary>
        private List<UpdateBeginEndTimeCommand> _lstUpdateTransitionCommand;

        /// <summary>
        /// Clip operations returned by the move query; InitOtherClipCommand fills it and
        /// HandleOtherClipTransition reads it again to find which transitions to shift.
        /// </summary>
        private List<TrackClipOperEntity> _updateBeginEndTimeClips;

        /// <summary>
        /// Delete commands for relational segments; they are built from the same segment list as
        /// _lstAddRelationalClip.
        /// </summary>
        private List<BaseCommand> _lstDeleteRelationalClip;

        /// <summary>
        /// Add commands that re-insert the deleted relational segments; Execute runs them last,
        /// after the deletes and position updates.
        /// </summary>
        private List<BaseCommand> _lstAddRelationalClip;

        /// <summary>
        /// Time updates for relational segments whose begin or end time actually changes.
        /// </summary>
        private List<BaseCommand> _lstUpdateAttachTrackPosition;

        /// <summary>
        /// When false, relational segments are left untouched and only main-track clips and
        /// transitions are planned.
        /// </summary>
        private bool _sliceRelational;
        /// <summary>
        /// 移动视频/音频/图片
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="toTime"></param>
        /// <param name="sliceRelational"></param>
        /// <param name="afterExecCmd"></param>
        public MainTrackMoveMediaCommand(AddClipContent clipContent, int toTime, bool sliceRelational,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            // All sub-commands are built inside the constructor by InitCommand, so they reflect
            // the project state read at construction time rather than at Execute.
            _clipContent = clipContent;
            _toTime = toTime;
            _sliceRelational = sliceRelational;
            InitCommand();
        }

        /// <summary>
        /// Refreshes the project first so every sub-command's own after-step sees current data,
        /// then seeks the preview to the clip's begin time and pushes selection, preview and
        /// property updates in that order. Being async void, callers cannot await it.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _lstUpdateMainTrackCommand.ForEach(t => t.AfterExecuteCmd());
            _moveCommand?.AfterExecuteCmd();
            _lstDeleteTransitionCommand.ForEach(t => t.AfterExecuteCmd());
            _lstUpdateTransitionCommand.ForEach(t => t.AfterExecuteCmd());
            _lstAddRelationalClip.ForEach(t => t.AfterExecuteCmd());
            _lstDeleteRelationalClip.ForEach(t => t.AfterExecuteCmd());
            _lstUpdateAttachTrackPosition.ForEach(t => t.AfterExecuteCmd());
            PreviewSeek(_clipContent.BeginTime, true, LimitUpgradeAction.TimePositionAndContent);
            await SetSelection();
            await UpdatePreviewEdit(_clipContent.BeginTime, _clipContent.ID, false, true);
            await UpdatePropertyEdit();
        }

        /// <summary>
        /// Replaces the current selection with whatever the move command selected; if no move was
        /// planned the selection is cleared, and either way the result is published as a
        /// SetSelections event.
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            if (_moveCommand != null)
            {
                Selections.AddRange(_moveCommand.Selections);
            }
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SetSelections,
                EventData = Selections
            });
        }

        /// <summary>
        /// Property edits come only from the move command; when the move was skipped nothing is
        /// published.
        /// </summary>
        private async Task UpdatePropertyEdit()
        {
            if (_moveCommand != null)
            {
                await UpdatePropertyEdit(_moveCommand.PropertyEdits, true);
            }
        }

        /// <summary>
        /// Intentionally empty: this command does nothing with the native-side reply.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            
        }

        /// <summary>
        /// Each sub-result is merged with its own SendToCpp flag; shifted clips and shifted
        /// transitions were created with SendToCpp false. Transitions are deleted before any clip
        /// is re-timed or moved, and relational segments are handled only after main-track clips
        /// and transitions. AppendPlaceholder is always merged and sent. If InitCommand found no
        /// index change, every list is empty, _moveCommand is null, and only the placeholder
        /// remains.
        /// </summary>
        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            _lstDeleteTransitionCommand.ForEach(t=> stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstUpdateMainTrackCommand.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            stCmd.Combine(_moveCommand?.Execute(), _moveCommand?.SendToCpp);
            _lstUpdateTransitionCommand.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));

            _lstDeleteRelationalClip.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstAddRelationalClip.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        /// <summary>
        /// Undoes in a different order from Execute: clip times and the move are reverted first,
        /// then deleted transitions are restored and shifted ones moved back. For relational
        /// segments, the re-added copies are removed before positions are reverted and the deleted
        /// originals restored.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            _lstUpdateMainTrackCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            stCmd.Combine(_moveCommand?.UnExecute(), _moveCommand?.SendToCpp);
            _lstDeleteTransitionCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            _lstUpdateTransitionCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));

            _lstAddRelationalClip.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            _lstDeleteRelationalClip.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitCommand()
        {
            // Defaults the target index to the current one; InitOtherClipCommand overwrites it
            // only when the clip really changes position.
            _toIndex = _clipContent.Index;
            _lstDeleteTransitionCommand = new List<BaseCommand>();
            _lstUpdateTransitionCommand = new List<UpdateBeginEndTimeCommand>();
            _lstAddRelationalClip = new List<BaseCommand>();
            _lstDeleteRelationalClip = new List<BaseCommand>();
            _lstUpdateAttachTrackPosition = new List<BaseCommand>();
            _lstUpdateMainTrackCommand = new List<UpdateBeginEndTimeCommand>();
            int toBeginTime, toEndTime;
            // Transitions and relational segments are planned only when the move changes the
            // clip's index, and they use the index and times this call computed.
            if (InitOtherClipCommand(out toBeginTime, out toEndTime))
            {
                HandleTransition();
                if (_sliceRelational)
                {
                    InitAttachSegmentsCommand(toBeginTime, toEndTime);
                }
            }
        }

        /// <summary>
        /// 删除点编辑的Clip需要实现的命令
        /// </summary>
        private void InitAttachSegmentsCommand(int toBeginTime, int toEndTime)
        {
            // GetSegments returns the segments to re-time and, through the out list, the segments
            // to delete and later re-add.
            var segments = new MoveInsertRelationalSegments(_clipContent, _toIndex, toBeginTime, toEndTime).GetSegments(out var deleteSegment);
            // Drops segments whose begin and end times are both unchanged so no empty updates are
            // recorded.
            segments = segments.Where(t => t.NewBeginTime != t.SrcBeginTime || t.NewEndTime != t.SrcEndTime).ToList();
            foreach (var item in deleteSegment)
            {
                // A null result from the helper means nothing to delete for that segment, so it is
                // skipped; the same applies to the update and add helpers below.
                var cmd = ClipRelationalHelper.GenerateDeleteCommand(item.Content, AfterExecCmd);
                if (cmd != null)
                {
                    _lstDeleteRelationalClip.Add(cmd);
                }
            }

            foreach (var item in segments)
            {
                var cmd = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(item, AfterExecCmd);
                if (cmd != null)
                {
                    _lstUpdateAttachTrackPosition.Add(cmd);
                }
            }

            foreach (var item in deleteSegment)
            {
                var cmd = ClipRelationalHelper.GenerateAddRelationalClipCommand(item, AfterExecCmd);
                if (cmd != null)
                {
                    _lstAddRelationalClip.Add(cmd);
                }
            }
        }
        /// <summary>
        /// 初始化所有其他可能需要更新的Clip命令
        /// </summary>
        private bool InitOtherClipCommand(out int toBeginTime, out int toEndTime)
        {
            toBeginTime = 0;
            toEndTime = 0;
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The query returns the planned operation for each affected clip and the index the
                // moved clip would land at.
                _updateBeginEndTimeClips = mediaLogic.FindByMoveMainTrackMedia(_clipContent, _toTime, out int toIndex);
                // Same index means the move changes nothing; returning false leaves both out times
                // at 0 and every command list empty.
                if (toIndex == _clipContent.Index)
                {
                    return false;
                }
                _toIndex = toIndex;
            }

            foreach (TrackClipOperEntity item in _updateBeginEndTimeClips)
            {
                // Only Move operations produce commands; other actions in the list are ignored
                // here.
                if (item.Action == TrackClipOperAction.Move)
                {
                    if (item.ClipContent.ID == _clipContent.ID)
                    {
                        // The moved clip's new times come from its own entry in the list; if it
                        // has no Move entry, _moveCommand stays null and the times stay 0.
                        toBeginTime = item.BeginTime;
                        toEndTime = item.EndTime;
                        // Text clips use the text move command; all other material types use the
                        // media move command.
                        if (item.ClipContent.RawModel._Type == MaterialType.Text)
                        {
                            _moveCommand = new BasicMoveTextCommand(_clipContent, _toIndex, toBeginTime, toEndTime, AfterExecCmd);
                        }
                        else
                        {
                            _moveCommand = new BasicMediaMoveCommand(_clipContent, _toIndex, toBeginTime, toEndTime, AfterExecCmd);
                        }
                    }
                    else
                    {
                        UpdateBeginEndTimeCommand cmd = new UpdateBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, AfterExecCmd);
                        // Neighbour shifts are applied locally only (SendToCpp false), while the
                        // move command keeps its own flag.
                        cmd.SendToCpp = false;
                        _lstUpdateMainTrackCommand.Add(cmd);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 处理相关的转场命令
        /// </summary>
        private void HandleTransition()
        {
            // Shared list of transitions already scheduled for deletion; HandleOtherClipTransition
            // checks it so a deleted transition is never also shifted.
            List<TransitionContent> transitions = new List<TransitionContent>();
            // Order matters: the current and target clip transitions must be collected before
            // other clips' transitions are considered.
            HandleCurrentClipTransition(transitions);
            HandleTargetClipTransition(transitions);
            HandleOtherClipTransition(transitions);
        }
        /// <summary>
        /// 处理当前Clip的相关转场命令
        /// </summary>
        /// <param name="transitions">已经处理过的转场</param>
        private void HandleCurrentClipTransition(List<TransitionContent> transitions)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // The clip's ID is passed in the first clip slot and then in the second, so both
                // transitions attached to the moved clip are found and deleted.
                TransitionContent transitionA = transitionLogic.FindTransition(_clipContent.TrackID, _clipContent.ID,
                    "");
                if (transitionA != null)
                {
                    transitions.Add(transitionA);
                    _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionA, AfterExecCmd));
                }
                TransitionContent transitionB = transitionLogic.FindTransition(_clipContent.TrackID, "",
                    _clipContent.ID);
                if (transitionB != null)
                {
                    transitions.Add(transitionB);
                    _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionB, AfterExecCmd));
                }
            }
        }

        /// <summary>
        /// 处理目标Clip的相关转场命令
        /// </summary>
        /// <param name="transitions">已经处理过的转场</param>
        private void HandleTargetClipTransition(List<TransitionContent> transitions)
        {
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                using (MediaLogic mediaLogic = new MediaLogic())
                {
                    // Looks up the clip currently at the drop time on the same track; with no clip
                    // there, no target transition is deleted.
                    AddClipContent targetContent = mediaLogic.FindByTime(_toTime, _clipContent.TrackID);
                    if (targetContent == null)
                    {
                        return;
                    }
                    // Moving to a lower index deletes the target's transition found with its ID in
                    // the second slot; moving higher uses the first slot. Equal indexes delete
                    // nothing.
                    if (_toIndex < _clipContent.Index)
                    {
                        TransitionContent transitionB = transitionLogic.FindTransition(targetContent.TrackID, "",
                            targetContent.ID);
                        if (transitionB != null)
                        {
                            transitions.Add(transitionB);
                            _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionB, AfterExecCmd));
                        }
                    }
                    else if (_toIndex > _clipContent.Index)
                    {
                        TransitionContent transitionA = transitionLogic.FindTransition(targetContent.TrackID,
                            targetContent.ID, "");
                        if (transitionA != null)
                        {
                            transitions.Add(transitionA);
                            _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionA, AfterExecCmd));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 其他命令的相关转场命令
        /// </summary>
        private void HandleOtherClipTransition(List<TransitionContent> lstDeteteTransition)
        {
            // Local list of transitions already shifted, so a transition shared by two shifted
            // clips is moved only once. Example: clips A and B both shift and a transition joins
            // them; it is found as A's first-slot match and shifted, then skipped when found as
            // B's second-slot match.
            List<TransitionContent> transitions = new List<TransitionContent>();
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                foreach (TrackClipOperEntity oper in _updateBeginEndTimeClips)
                {
                    AddClipContent content = oper.ClipContent as AddClipContent;
                    if (oper.Action == TrackClipOperAction.Move && oper.ClipContent.ID != _clipContent.ID)
                    {
                        TransitionContent transA = transitionLogic.FindTransition(content.TrackID, content.ID, "");
                        if (transA != null &&
                            lstDeteteTransition.FirstOrDefault(t => t.ID == transA.ID) == null &&
                            !transitions.Any(t => t.ID == transA.ID))
                        {
                            transitions.Add(transA);
                            // The transition moves by the same amount as its clip. Example: a clip
                            // planned to begin at 1500 that now begins at 1000 gives diffTime 500,
                            // so a transition spanning 900 to 1100 becomes 1400 to 1600.
                            int diffTime = oper.BeginTime - content.BeginTime;
                            UpdateBeginEndTimeCommand updateTransitionA = new UpdateBeginEndTimeCommand(transA, transA.BeginTime + diffTime, transA.EndTime + diffTime, AfterExecCmd);
                            updateTransitionA.SendToCpp = false;
                            _lstUpdateTransitionCommand.Add(updateTransitionA);
                        }
                        // Same check for the transition that has this clip in the second slot,
                        // using the same clip offset.
                        TransitionContent transB = transitionLogic.FindTransition(content.TrackID, "", content.ID);
                        if (transB != null &&
                            lstDeteteTransition.FirstOrDefault(t => t.ID == transB.ID) == null &&
                            !transitions.Any(t => t.ID == transB.ID))
                        {
                            transitions.Add(transB);
                            int diffTime = oper.BeginTime - content.BeginTime;
                            UpdateBeginEndTimeCommand updateTransitionB = new UpdateBeginEndTimeCommand(transB, transB.BeginTime + diffTime, transB.EndTime + diffTime, AfterExecCmd);
                            updateTransitionB.SendToCpp = false;
                            _lstUpdateTransitionCommand.Add(updateTransitionB);
                        }
                    }
                }
            }
        }
    }
}
