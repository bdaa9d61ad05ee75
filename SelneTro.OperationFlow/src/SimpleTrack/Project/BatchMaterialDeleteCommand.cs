/*
 * Deletes a mixed selection of clips, texts, animations, background audio and transitions as one
 * undoable step by composing per-item child commands. The constructor widens the caller's lists:
 * transitions tied to deleted clips are added, and the track logic supplies texts and animations
 * that must be deleted or retimed because of the removed clips and audio. Child commands are then
 * built from the widened lists. Execute and UnExecute run the children in fixed orders and merge
 * their CommandModel results, and a placeholder command is created once, during the first Execute.
 * AfterExecuteCmd and AfterCPPCmd forward to the children, after which the callback receives
 * timeline reload, time refresh and selection notifications; _executeType, set by the latest
 * Execute or UnExecute, picks the seek time, hook order and selection.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Audio;
using SelneTro.OperationFlow.SimpleTrack.Project.Media;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    /// <summary>
    /// 批量删除材料
    /// </summary>
    class BatchMaterialDeleteCommand : BaseCommand
    {
        /// <summary>
        /// 素材
        /// </summary>
        List<AddClipContent> _lstMedia;
        /// <summary>
        /// 文本
        /// </summary>
        List<AddClipContent> _lstText;
        /// <summary>
        /// 所有文本
        /// </summary>
        List<AddClipContent> _lstAllText;
        /// <summary>
        /// 动画
        /// </summary>
        List<AddClipContent> _lstAnimation;
        /// <summary>
        /// 所有动画
        /// </summary>
        List<AddClipContent> _lstAllAnimation;
        /// <summary>
        /// 背景音乐
        /// </summary>
        List<AudioClipContent> _lstAudio;
        /// <summary>
        /// 所有背景音乐
        /// </summary>
        List<AudioClipContent> _lstAllAudio;
        /// <summary>
        /// 转场
        /// </summary>
        List<AddTransitionContent> _lstTransitionContent;
        /// <summary>
        /// 所有转场
        /// </summary>
        List<AddTransitionContent> _lstAllTransitionContent;
        /// <summary>
        /// 素材删除
        /// </summary>
        BatchMedisDeleteCommand _medisDeleteCommand;
        /// <summary>
        /// 转场删除
        /// </summary>
        List<DeleteTransitionCommand> _lstDeleteTransitionCommand;
        /// <summary>
        /// 文本删除
        /// </summary>
        List<DeleteTextCommand> _lstDeleteTextCommand;
        /// <summary>
        /// 动画删除
        /// </summary>
        List<DeleteAnimationCommand> _lstDeleteAnimationCommand;
        /// <summary>
        /// 背景音乐删除
        /// </summary>
        List<DeleteAudioCommand> _lstDeleteAudioCommand;
        /// <summary>
        /// 文本动画修改
        /// </summary>
        List<UpdateTextAnimationBeginEndTimeCommand> _lstUpdateTextAnimationCommand;
        /// <summary>
        /// 占位符
        /// </summary>
        BaseCommand _placeholderMediaCommand;
        /// <summary>
        /// Callback handed to every child command and invoked here with ProjectOperEntity
        /// notifications; every call site uses ?.Invoke, so it may be null.
        /// </summary>
        Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// 执行类型
        /// </summary>
        string _executeType;
        /// <summary>
        /// 当前帧
        /// </summary>
        int _currentFrame;
        /// <summary>
        /// 选中项实体
        /// </summary>
        SelectionEneity _selectionEneity;
        /// <summary>
        /// 跳转到的时间
        /// </summary>
        int _seekTime;
        /// <summary>
        /// 是否需要更新总时间
        /// </summary>
        bool _updateTotalTime;
        /// <summary>
        /// 是否初始化占位符
        /// </summary>
        bool _initPlaceholderMedia;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lstMedia"></param>
        /// <param name="lstText"></param>
        /// <param name="lstAnimation"></param>
        /// <param name="lstAudio"></param>
        /// <param name="lstTransitionContent"></param>
        /// <param name="afterExecCmd"></param>
        /// <param name="currentFrame"></param>
        public BatchMaterialDeleteCommand(List<AddClipContent> lstMedia, List<AddClipContent> lstText, List<AddClipContent> lstAnimation, List<AudioClipContent> lstAudio, List<AddTransitionContent> lstTransitionContent, Action<ProjectOperEntity> afterExecCmd, int currentFrame)
        {
            // The caller's lists are kept as given for SetSelection, while the _lstAll* copies are
            // widened by ClassifyMaterialData and drive the child commands, so derived items are
            // deleted but not reselected on undo. Every list must be non-null: AddRange throws on
            // null, and FindMediaTransition iterates _lstMedia directly.
            _lstMedia = lstMedia;
            _lstText = lstText;
            _lstAllText = new List<AddClipContent>();
            _lstAllText.AddRange(_lstText);
            _lstAnimation = lstAnimation;
            _lstAllAnimation = new List<AddClipContent>();
            _lstAllAnimation.AddRange(_lstAnimation);
            _lstAudio = lstAudio;
            _lstAllAudio = new List<AudioClipContent>();
            _lstAllAudio.AddRange(_lstAudio);
            _lstTransitionContent = lstTransitionContent;
            _lstAllTransitionContent = new List<AddTransitionContent>();
            _lstAllTransitionContent.AddRange(_lstTransitionContent);

            _afterExecCmd = afterExecCmd;
            _currentFrame = currentFrame;
            _selectionEneity = new SelectionEneity();

            //分类素材数据
            ClassifyMaterialData();
            // Must follow ClassifyMaterialData, because the Init methods read the _lstAll* lists
            // it extends; swapping the calls would leave derived transitions, texts and animations
            // without delete commands.
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            //转场
            if (_executeType == ExecuteTypeConst.EXECUTE)
            {
                // After Execute the hooks go transitions, texts, animations, audio, media,
                // retimes; after UnExecute (else branch) media comes first, then transitions,
                // audio, texts, animations and retimes.
                foreach (DeleteTransitionCommand cmd in _lstDeleteTransitionCommand)
                {
                    cmd.AfterExecuteCmd();
                }

                foreach (DeleteTextCommand cmd in _lstDeleteTextCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (DeleteAnimationCommand cmd in _lstDeleteAnimationCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (var cmd in _lstDeleteAudioCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                // _medisDeleteCommand is null when no media clips were passed, so it is checked on
                // both branches.
                if (_medisDeleteCommand != null)
                {
                    _medisDeleteCommand.AfterExecuteCmd();
                }
                foreach (var cmd in _lstUpdateTextAnimationCommand)
                {
                    cmd.AfterExecuteCmd();
                }
            }
            else
            { 
                if (_medisDeleteCommand != null)
                {
                    _medisDeleteCommand.AfterExecuteCmd();
                }
                foreach (DeleteTransitionCommand cmd in _lstDeleteTransitionCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (var cmd in _lstDeleteAudioCommand)
                {
                    cmd.AfterExecuteCmd();
                } 
                foreach (DeleteTextCommand cmd in _lstDeleteTextCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (DeleteAnimationCommand cmd in _lstDeleteAnimationCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (var cmd in _lstUpdateTextAnimationCommand)
                {
                    cmd.AfterExecuteCmd();
                }
            }

            // True when clips were removed or a placeholder command exists; deleting only a text
            // with no placeholder change leaves it false, so the second notification is
            // SeekTimelineReload instead of TotalTimeRefresh.
            _updateTotalTime = _lstMedia.Count > 0 || _placeholderMediaCommand != null;

            //通知回调函数
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.TimelineReload,
                SeekTime = _seekTime,
                Tag = _updateTotalTime,
            });
            // Sent after TimelineReload, carrying the same _seekTime computed in Execute or
            // UnExecute, with ForcRefresh set.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = _updateTotalTime ? ProjectOperStatus.TotalTimeRefresh : ProjectOperStatus.SeekTimelineReload,
                SeekTime = _seekTime,
                ForcRefresh = true,
            });

            // Selection is sent last, after both timeline notifications.
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Forwards the same message to every child in a fixed order, whatever _executeType is.
            foreach (DeleteTransitionCommand cmd in _lstDeleteTransitionCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (DeleteTextCommand cmd in _lstDeleteTextCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (DeleteAnimationCommand cmd in _lstDeleteAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (var cmd in _lstDeleteAudioCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            _medisDeleteCommand?.AfterCPPCmd(msg);
            foreach (var cmd in _lstUpdateTextAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// 找到素材序列中seekTime
        /// </summary>
        /// <returns></returns>
        int FindMediaSeekTime()
        {
            // Takes the deleted clip with the lowest Index; a null or empty _lstMedia falls
            // through to the audio branch.
            var orderByIndex = _lstMedia?.OrderBy(t => t.Index);
            var firstClip = orderByIndex?.FirstOrDefault();
            if (firstClip != null)
            {
                using (MediaLogic logic = new MediaLogic())
                {
                    if (_executeType == ExecuteTypeConst.EXECUTE)
                    {
                        // Execute calls this before any child runs, so this is the clip count
                        // before deletion.
                        var mediaCount = logic.Count();
                        // With at most two clips, or when the clip at index 0 is among those
                        // deleted, the seek goes to 0.
                        if (mediaCount <= 2 || firstClip.Index == 0)
                        {
                            return 0;
                        }
                        else if (orderByIndex.Count() + firstClip.Index == mediaCount)
                        {
                            // Reached when the deleted count plus the lowest index equals the
                            // total, e.g. indices 3 and 4 of 5 (2 + 3 = 5), so the seek goes to
                            // the clip before them, here index 2; indices 1 and 3 of 5 give 2 + 1
                            // ≠ 5 and return clip 1's BeginTime.
                            var lastClip = logic.FindByIndex(firstClip.Index - 1);
                            //最后一个     
                            return Unitity.CalcBeginSeekTime(lastClip);
                        }
                        else
                        {
                            //获取第一个的seekTime
                            return firstClip.BeginTime;
                        }
                    }
                    else
                    {
                        // UnExecute calls this after the children are restored, so the first
                        // deleted clip is back and its own begin seek time is used.
                        return Unitity.CalcBeginSeekTime(firstClip);
                    }
                }
            }
            else
            {
                if (_lstAllAudio.Count > 0)
                {
                    // InitAudioCommand sorted _lstAllAudio ascending by ClipData.Index, so this is
                    // the audio clip with the highest index.
                    var firstAudio = _lstAllAudio.LastOrDefault();
                    if (_executeType == ExecuteTypeConst.EXECUTE && firstAudio.ClipData.BeginTime != 0)
                    {
                        using (var trackLogic = new TrackLogic())
                        {
                            var max = trackLogic.GetMaxTimeWhitoutPlaceholder();
                            // Only in Execute: if the audio begins one unit after
                            // GetMaxTimeWhitoutPlaceholder, e.g. max 300 and BeginTime 301, the
                            // seek goes to 300; any other case falls through.
                            if (firstAudio.ClipData.BeginTime - 1 == max)
                            {
                                return max;
                            }
                        }
                    }
                }
            }

            // Fallback for text-, animation- or transition-only deletions and for audio that fails
            // the check above.
            return _currentFrame;
        }

        public override CommandModel Execute()
        {
            _executeType = ExecuteTypeConst.EXECUTE;
            var comModel = new CommandModel();
            // Computed before any child runs, while the deleted clips are still on the timeline.
            _seekTime = FindMediaSeekTime();

            //文本
            for (int i = 0; i < _lstDeleteTextCommand.Count; i++)
            {
                var model = _lstDeleteTextCommand[i].Execute();
                comModel.Combine(model, true);
            }
            //动画
            for (int i = 0; i < _lstDeleteAnimationCommand.Count; i++)
            {
                var model = _lstDeleteAnimationCommand[i].Execute();
                comModel.Combine(model, true);
            }
            //背景音乐
            for (int i = _lstDeleteAudioCommand.Count - 1; i >= 0; i--)
            {
                // Audio runs from the highest ClipData.Index down, reversing InitAudioCommand's
                // ascending sort; UnExecute restores in ascending order.
                var model = _lstDeleteAudioCommand[i].Execute();
                comModel.Combine(model, true);
            }
            //转场
            for (int i = 0; i < _lstDeleteTransitionCommand.Count; i++)
            {
                var model = _lstDeleteTransitionCommand[i].Execute();
                comModel.Combine(model, true);
            }

            //素材删除
            if (_medisDeleteCommand != null)
            {
                // Clips are deleted after texts, animations, audio and transitions.
                var model = _medisDeleteCommand.Execute();
                comModel.Combine(model, true);
            }

            //新增 更新占位符
            InitPlaceholderMedia();
            // The placeholder command is created only after the deletions above and may be null;
            // later Execute calls reuse the same instance.
            if (_placeholderMediaCommand != null)
            {
                var model = _placeholderMediaCommand.Execute();
                comModel.Combine(model, true);
            }

            // Retime commands for the texts and animations that stay run last, after the
            // placeholder.
            foreach (var item in _lstUpdateTextAnimationCommand)
            {
                var model = item.Execute();
                comModel.Combine(model, true);
            }
            return comModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = ExecuteTypeConst.UNEXECUTE;
            var comModel = new CommandModel();

            int i = 0;
            // An added placeholder is undone before the clips come back, whereas a deleted or
            // altered placeholder is restored after them.
            if (_placeholderMediaCommand != null)
            {
                if (_placeholderMediaCommand is AddPlaceholderMediaCommand)
                {
                    var model = _placeholderMediaCommand.UnExecute();
                    comModel.Combine(model, true);
                }
            }

            if (_medisDeleteCommand != null)
            {
                var model = _medisDeleteCommand.UnExecute();
                comModel.Combine(model, true);
            }

            if (_placeholderMediaCommand != null)
            {
                if (_placeholderMediaCommand is DeletePlaceholderMediaCommand ||
                    _placeholderMediaCommand is AlterPlaceholderMediaCommand)
                {
                    var model = _placeholderMediaCommand.UnExecute();
                    comModel.Combine(model, true);
                }
            }
            //转场
            foreach (var item in _lstDeleteTransitionCommand)
            {
                // Undo order is clips, transitions, audio, texts, animations, retimes.
                var model = item.UnExecute();
                comModel.Combine(model, true);
                i++;
            }
            i = 0;
            //背景音乐
            foreach (var item in _lstDeleteAudioCommand)
            {
                // Ascending ClipData.Index, the reverse of Execute.
                var model = item.UnExecute();
                comModel.Combine(model, true);
            }
            //文本
            foreach (var item in _lstDeleteTextCommand)
            {
                var model = item.UnExecute();
                comModel.Combine(model, true);
            }
            //动画
            foreach (var item in _lstDeleteAnimationCommand)
            {
                var model = item.UnExecute();
                comModel.Combine(model, true);
            }
            foreach (var item in _lstUpdateTextAnimationCommand)
            {
                var model = item.UnExecute();
                comModel.Combine(model, true);
            }
            // Computed after everything is restored, so FindMediaSeekTime's undo branch reads the
            // restored first clip.
            _seekTime = FindMediaSeekTime();

            return comModel;
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        void InitCommand()
        {
            //素材数
            InitMediaCommand();
            //转场
            InitTransitionCommand();
            //文本
            InitTextCommand();
            //动画
            InitAnimationCommand();
            //背景音乐
            InitAudioCommand();
        }

        /// <summary>
        /// 视频素材
        /// </summary>
        void InitMediaCommand()
        {
            // Left null when no clips are given; every use in this class checks for null.
            if (_lstMedia != null && _lstMedia.Count > 0)
            {
                _medisDeleteCommand = MedisOper.MedisDelete(_lstMedia, _afterExecCmd);
            }
        }

        /// <summary>
        /// 转场
        /// </summary>
        void InitTransitionCommand()
        {
            _lstDeleteTransitionCommand = new List<DeleteTransitionCommand>();
            foreach (var item in _lstAllTransitionContent)
            {
                // One child per entry in _lstAllTransitionContent, including transitions added by
                // FindMediaTransition.
                _lstDeleteTransitionCommand.Add(new DeleteTransitionCommand(item, _afterExecCmd));
            }
        }


        /// <summary>
        /// 文本
        /// </summary>
        void InitTextCommand()
        {
            _lstDeleteTextCommand = new List<DeleteTextCommand>();
            foreach (var item in _lstAllText)
            {
                _lstDeleteTextCommand.Add(new DeleteTextCommand(item, _afterExecCmd));
            }
        }

        /// <summary>
        /// 动画
        /// </summary>
        void InitAnimationCommand()
        {
            _lstDeleteAnimationCommand = new List<DeleteAnimationCommand>();
            foreach (var item in _lstAllAnimation)
            {
                _lstDeleteAnimationCommand.Add(new DeleteAnimationCommand(item, _afterExecCmd));
            }
        }

        void InitAudioCommand()
        {
            _lstDeleteAudioCommand = new List<DeleteAudioCommand>();
            // This sort fixes the order Execute walks backwards and UnExecute forwards; it runs
            // after FindTextAnimationByDeleteMediaAudio, which therefore saw the caller's order.
            _lstAllAudio = _lstAllAudio.OrderBy(t => t.ClipData.Index).ToList();
            foreach (var item in _lstAllAudio)
            {
                _lstDeleteAudioCommand.Add(new DeleteAudioCommand(item, _afterExecCmd));
            }
        }

        /// <summary>
        /// 更新占位符
        /// </summary>
        void InitPlaceholderMedia()
        {
            //同一个操作  只需要执行一次
            if (_initPlaceholderMedia)
            {
                return;
            }
            // Set before the call so a later Execute reuses the command built first instead of
            // recomputing it from the current timeline.
            _initPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// 分类素材数据
        /// </summary>
        void ClassifyMaterialData()
        {
            // Transitions are gathered first, then texts and animations; both steps only extend
            // the _lstAll* lists or build retime commands.
            FindMediaTransition();
            FindTextAnimationByDeleteMediaAudio();
        }

        /// <summary>
        /// 删除素材所对应的转场
        /// </summary>
        void FindMediaTransition()
        {
            using (TransitionLogic logic = new TransitionLogic())
            {
                foreach (var item in _lstMedia)
                {
                    // Each clip is looked up with its ID in the first argument and then in the
                    // second, so a transition naming the clip in either position is found.
                    var transition = logic.FindTransition(item.ID, "");
                    PushTransition(transition);
                    transition = logic.FindTransition("", item.ID);
                    PushTransition(transition);
                }
            }
        }

        void PushTransition(AddTransitionContent transition)
        {
            if (transition == null)
            {
                return;
            }
            //可能重复
            if (_lstAllTransitionContent.Find(t => t.ID == transition.ID) == null)
            {
                // Deduplicated by ID: the same transition can be returned for two deleted clips or
                // already be in the caller's list.
                _lstAllTransitionContent.Add(transition);
            }
        }

        void FindTextAnimationByDeleteMediaAudio()
        {
            // Created here rather than in InitCommand, because retime commands are built during
            // classification.
            _lstUpdateTextAnimationCommand = new List<UpdateTextAnimationBeginEndTimeCommand>();
            List<TextAnimationEntity> lstClip;
            using (var trackLogic = new TrackLogic())
            {
                // _lstAllAudio still holds the caller's audio in its original order, as
                // InitAudioCommand has not run yet.
                lstClip = trackLogic.FindTextAnimationByDeleteMediaAudio(_lstMedia, _lstAllAudio);
            }
            lstClip.ForEach(stClip =>
            {
                // Retime entries become update commands carrying the new BeginTime and EndTime.
                if (stClip.Action == TextAnimationAction.UpdateBeginTimeEndTime)
                {
                    _lstUpdateTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(stClip.ClipContent, stClip.BeginTime, stClip.EndTime, _afterExecCmd));
                }
                else if (stClip.Action == TextAnimationAction.DeleteTextAnimation)
                {
                    // Delete entries are routed by RawModel._Type and other types are ignored; an
                    // ID already listed is skipped, so a clip the caller also selected gets one
                    // delete command.
                    if (stClip.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        if (_lstAllText.Find(s => s.ID == stClip.ClipContent.ID) == null)
                        {
                            _lstAllText.Add(stClip.ClipContent);
                        }
                    }
                    else if (stClip.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        if (_lstAllAnimation.Find(s => s.ID == stClip.ClipContent.ID) == null)
                        {
                            _lstAllAnimation.Add(stClip.ClipContent);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 设置选中项
        /// </summary>
        void SetSelection()
        {
            // After Execute the selection is cleared and sent empty; after UnExecute only the
            // caller's original items are reselected, not derived transitions, texts or
            // animations.
            _selectionEneity.Clear();
            if (_executeType == ExecuteTypeConst.UNEXECUTE)
            {
                _selectionEneity.AddClips.AddRange(_lstMedia);
                _selectionEneity.TextAnimationClips.AddRange(_lstText);
                _selectionEneity.TextAnimationClips.AddRange(_lstAnimation);
                _selectionEneity.AddTransitions.AddRange(_lstTransitionContent);
                _selectionEneity.AudioClips.AddRange(_lstAudio);
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetMaterialSelection,
                Selection = _selectionEneity
            });
        }
    }
}
