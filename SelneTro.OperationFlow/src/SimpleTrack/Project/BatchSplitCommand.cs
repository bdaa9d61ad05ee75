/*
 * Splits every given video, audio, text and animation clip at one shared time point as a single
 * undoable step. The constructor builds one child split command per clip through InitCommand.
 * Execute and UnExecute run the children in media, audio, animation, text order and merge their
 * command models into one. AfterCPPCmd forwards a native callback message to every child.
 * AfterExecuteCmd lets each child finish, raises timeline and render refresh with a seek time, and
 * then publishes the new selection.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Audio;
using SelneTro.OperationFlow.SimpleTrack.Project.Media;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    /// <summary>
    /// 批量剪切命令
    /// </summary>
    public class BatchSplitCommand : BaseCommand
    {
        /// <summary>
        /// Passed to every child split command and also used here for timeline, render and
        /// selection notifications; it may be null, so every call goes through ?.Invoke.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        // 操作类型
        private string _executeType;

        /// <summary>
        /// Fields must be assigned before InitCommand, which reads the four clip lists, _splitTime
        /// and _afterExecCmd to build the child commands; each list must be non-null because
        /// InitCommand reads its Count, while an empty list simply yields no child commands.
        /// </summary>
        public BatchSplitCommand(List<AddClipContent> lstMedia, List<AudioClipContent> lstAudio, List<AddClipContent> lstText
            , List<AddClipContent> lstAnimation, Int32 splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _lstMedia = lstMedia;
            _lstAudio = lstAudio;
            _lstText = lstText;
            _lstAnimation = lstAnimation;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            // _selectionEneity is only read in SetSelection, so creating it after InitCommand is
            // enough.
            _selectionEneity = new SelectionEneity();
        }
        /// <summary>
        /// 剪切时间
        /// </summary>
        private int _splitTime;
        /// <summary>
        /// 视频列表
        /// </summary>
        private System.Collections.Generic.List<AddClipContent> _lstMedia;
        /// <summary>
        /// 文字列表
        /// </summary>
        private System.Collections.Generic.List<AddClipContent> _lstText;
        /// <summary>
        /// 动效列表
        /// </summary>
        private System.Collections.Generic.List<AddClipContent> _lstAnimation;
        /// <summary>
        /// 音频列表
        /// </summary>
        private System.Collections.Generic.List<AudioClipContent> _lstAudio;

        /// <summary>
        /// 视频剪切命令
        /// </summary>
        private System.Collections.Generic.List<SplitMediaCommand> _lstSplitMediaCommand;
        /// <summary>
        /// 动效剪切命令
        /// </summary>
        private System.Collections.Generic.List<SplitAnimationCommand> _lstSplitAnimationCommand;
        /// <summary>
        /// 文字剪切命令
        /// </summary>
        private System.Collections.Generic.List<SplitTextCommand> _lstSplitTextCommand;
        /// <summary>
        /// 音频剪切命令
        /// </summary>
        private System.Collections.Generic.List<SplitAudioCommand> _lstSplitAudioCommand;
        /// <summary>
        /// 操作后选中内容
        /// </summary>
        private SelectionEneity _selectionEneity;

        /// <summary>
        /// 执行完毕后事件
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // The project refresh runs before the children's own post-execution handling, and the
            // seek position starts at the split time.
            RefreshProject();
            int seekTime = _splitTime;

            //通知素材状态的操作
            foreach (var cmd in _lstSplitMediaCommand)
            {
                // Children are notified in the same media, audio, animation, text order that
                // Execute uses.
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _lstSplitAudioCommand)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _lstSplitAnimationCommand)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _lstSplitTextCommand)
            {
                cmd.AfterExecuteCmd();
            }
            // When the batch split only animation or text clips, the seek time moves back by one;
            // for example, splitting at 5000 with just a text clip seeks to 4999, while any media
            // or audio split keeps 5000.
            if (_lstSplitMediaCommand.Count == 0 && _lstSplitAudioCommand.Count == 0 && (_lstSplitAnimationCommand.Count > 0 || _lstSplitTextCommand.Count > 0))
            {
                seekTime -= 1;
            }

            // Timeline refresh is raised before render refresh, both with the same seek time, and
            // the selection is published after both.
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectRefreshTimeLine, SeekTime = seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectRefreshRender, SeekTime = seekTime });
            SetSelection();
        }

        //收到C++的回调消息
        public override void AfterCPPCmd(String msg)
        {
            // The same message goes unchanged to every child command regardless of clip type, in
            // media, audio, animation, text order.
            foreach (var cmd in _lstSplitMediaCommand)
            {
                cmd.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstSplitAudioCommand)
            {
                cmd.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstSplitAnimationCommand)
            {
                cmd.AfterCPPCmd(msg);
            }

            foreach (var cmd in _lstSplitTextCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }
        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            // Each child's model is merged into this one, so the whole batch is sent as a single
            // command; with no clips at all the result is an empty new CommandModel.
            CommandModel cmdAll = new CommandModel();

            foreach (var cmd in _lstSplitMediaCommand)
            {
                CommandModel model = cmd.Execute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitAudioCommand)
            {
                CommandModel model = cmd.Execute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitAnimationCommand)
            {
                CommandModel model = cmd.Execute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitTextCommand)
            {
                CommandModel model = cmd.Execute();
                cmdAll.Combine(model, true);
            }
            return cmdAll;
        }

        /// <summary>
        /// 撤销执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Undo walks the children in the same order as Execute and merges their undo models
            // the same way.
            CommandModel cmdAll = new CommandModel();
            foreach (var cmd in _lstSplitMediaCommand)
            {
                CommandModel model = cmd.UnExecute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitAudioCommand)
            {
                CommandModel model = cmd.UnExecute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitAnimationCommand)
            {
                CommandModel model = cmd.UnExecute();
                cmdAll.Combine(model, true);
            }

            foreach (var cmd in _lstSplitTextCommand)
            {
                CommandModel model = cmd.UnExecute();
                cmdAll.Combine(model, true);
            }
            return cmdAll;
        }

        /// <summary>
        /// 命令初始化
        /// </summary>
        private void InitCommand()
        {
            // One analytics event is recorded for the whole batch, not one per clip.
            _gAService?.RecordBehavior(new MaterialSplitModel());
            _lstSplitMediaCommand = new List<SplitMediaCommand>();
            if (_lstMedia.Count > 0)
            {
                // Each clip is logged and then turned into its own split command at the shared
                // split time, receiving the same callback as this command.
                foreach (var media in _lstMedia)
                {
                    _userOperate?.GeneralOperate("split", "Video Split:" + media.RawModel.FileName, false);//用户操作记录以及日志
                    _lstSplitMediaCommand.Add(MedisOper.SplitMedia(media, _splitTime, _afterExecCmd));
                }
            }

            _lstSplitAudioCommand = new List<SplitAudioCommand>();
            if (_lstAudio.Count > 0)
            {
                foreach (var audio in _lstAudio)
                {
                    // Audio entries reach their source through ClipData.RawModel and log
                    // SourceFileAddress rather than a file name.
                    _userOperate?.GeneralOperate("split", "Music Split:" + audio.ClipData.RawModel.SourceFileAddress, false);//用户操作记录以及日志
                    _lstSplitAudioCommand.Add(AudioOper.AudioSplit(audio, _splitTime, _afterExecCmd));
                }
            }

            _lstSplitAnimationCommand = new List<SplitAnimationCommand>();
            if (_lstAnimation.Count > 0)
            {
                foreach (var animation in _lstAnimation)
                {
                    _userOperate?.GeneralOperate("split", "Animation Split:" + animation.RawModel.FileName, false);//用户操作记录以及日志
                    _lstSplitAnimationCommand.Add(AnimationOper.AnimationSplit(animation, _splitTime, _afterExecCmd));
                }
            }

            _lstSplitTextCommand = new List<SplitTextCommand>();
            if (_lstText.Count > 0)
            {
                foreach (var text in _lstText)
                {
                    _userOperate?.GeneralOperate("split", "Text Split:" + text.RawModel.FileName, false);//用户操作记录以及日志
                    _lstSplitTextCommand.Add(TextOper.TextSplit(text, _splitTime, _afterExecCmd));
                }
            }
        }

        /// <summary>
        /// 设置选中对象
        /// </summary>
        private void SetSelection()
        {
            // Clearing first keeps a previous selection from carrying over into the published one.
            _selectionEneity.Clear();
            // Only one clip is selected: the first child's result, chosen by the priority media,
            // audio, text, animation; for example, a batch of one audio and two text clips selects
            // the audio result.
            if (_lstSplitMediaCommand.Count > 0)
            {
                var firstItem = _lstSplitMediaCommand[0];
                //只需要返回第一个结果
                if (firstItem.Selection != null)
                {
                    _selectionEneity.AddClips.Add(firstItem.Selection);
                }
            }
            else if (_lstSplitAudioCommand.Count > 0)
            {
                var firstItem = _lstSplitAudioCommand[0];
                //只需要返回第一个结果
                if (firstItem.Selection != null)
                {
                    _selectionEneity.AudioClips.Add(firstItem.Selection);
                }
            }
            else if (_lstSplitTextCommand.Count > 0)
            {
                var firstItem = _lstSplitTextCommand[0];
                //只需要返回第一个结果
                if (firstItem.Selection != null)
                {
                    // Text and animation results share the TextAnimationClips collection.
                    _selectionEneity.TextAnimationClips.Add(firstItem.Selection);
                }
            }
            else if (_lstSplitAnimationCommand.Count > 0)
            {
                var firstItem = _lstSplitAnimationCommand[0];
                //只需要返回第一个结果
                if (firstItem.Selection != null)
                {
                    _selectionEneity.TextAnimationClips.Add(firstItem.Selection);
                }
            }
            // The selection event is raised even when nothing was added, which publishes an empty
            // selection.
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectSelectionChanged, Selection = _selectionEneity });
        }
    }
}
