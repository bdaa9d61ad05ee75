/*
 * Trims an audio clip's in and out points as one undoable step built from child commands. The
 * child commands cover the clip's own trim, trims, shrinks or deletions of other audio clips the
 * trim affects, and time updates or deletions of text and animation clips. The constructor builds
 * these children, and the placeholder-media command is created once, during the first Execute.
 * Execute and UnExecute combine the children's CommandModels in a fixed order. AfterExecuteCmd
 * forwards to every child, then reports the result, a playhead time and the new selection through
 * the callback.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using TextAnimationEntity = SelneTro.ProjectService.TrackOper.Logic.Track.TextAnimationEntity;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 音频 in out 裁剪
    /// <summary>
    /// 音频 in out 裁剪
    /// </summary>
    internal class AudioTrimCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        /// <summary>
        /// Edge deltas passed unchanged to the main trim and to the lookups for affected audio and
        /// text clips; InitTextAnimationCommand only acts when _rightChanged is negative.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;
        private bool _isSplit;

        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Holds "Execute" or "UnExecute" to record the direction that ran last.
        /// </summary>
        private string _executeType;
        private TrimAudioAndEffectCommand _trimAudioAndEffectCommand;
        /// <summary>
        /// The constructor fills both lists, so the loops over them never see null after
        /// construction.
        /// </summary>
        private List<BaseCommand> _TrimAndDeleteCommand = null;
        private List<BaseCommand> _TextAnimationCommandList = null;
        /// <summary>
        /// Stays null until the first Execute, so the null checks skip it in AfterExecuteCmd or
        /// UnExecute run before any Execute.
        /// </summary>
        private BaseCommand _placeholderMediaCommand = null;

        private SelectionEneity _selectionEneity;
        private int _seekTime = 0;
        /// <summary>
        /// Set once the placeholder command has been built, so a redo reuses the same command
        /// instead of building a second one.
        /// </summary>
        private bool _onitPlaceholderMedia = false;

        /// 音频 in out 裁剪
        /// <summary>
        /// 音频 in out 裁剪
        /// </summary>
        /// <param name="audioClipContent">Audio clip 内容</param>
        /// <param name="leftChanged">左边变化</param>
        /// <param name="rightChanged">右侧变化</param>
        /// <param name="isSplit">Is split</param>
        public AudioTrimCommand(AudioClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _isSplit = isSplit;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _placeholderMediaCommand?.AfterExecuteCmd();
            // Any nonzero right change, positive or negative, moves the seek target to EndTime.
            // Example: leftChanged 30 with rightChanged 0 seeks to BeginTime, while rightChanged
            // -20 seeks to EndTime.
            _seekTime = _audioClipContent.ClipData.BeginTime;
            if (_rightChanged != 0)
            {
                _seekTime = _audioClipContent.ClipData.EndTime;
            }

            if (_executeType == "Execute")
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }

            foreach (var trimDelete in _TrimAndDeleteCommand)
            {
                trimDelete.AfterExecuteCmd();
            }

            foreach (var textAni in _TextAnimationCommandList)
            {
                textAni.AfterExecuteCmd();
            }

            // Whether a placeholder command exists goes out as the Tag and also picks which
            // indicator status is sent next.
            bool isPlaceholderMedia = _placeholderMediaCommand != null;
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.Exec,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = isPlaceholderMedia
            });

            if (isPlaceholderMedia)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.SelectionChangeAndIndicatorSet,
                    SeekTime = _seekTime
                });
            }
            else
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.IndicatorSetAtBeginPosition,
                    SeekTime = _seekTime
                });
            }

            // The selection is sent last, after the exec and indicator notifications.
            SetSelection();
        }

        /// 指令操作Cpp之后
        public override void AfterCPPCmd(string msg)
        {
            // Only the placeholder and main trim commands receive the message; affected-clip and
            // text-animation children do not.
            _placeholderMediaCommand?.AfterCPPCmd(msg);
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
        }

        /// 执行
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();
            // Affected clips are trimmed or deleted before the main clip's own trim is combined.
            foreach (var trimDelete in _TrimAndDeleteCommand)
            {
                var exeDeleteCmd = trimDelete.Execute();
                cmdModel.Combine(exeDeleteCmd);
            }
            if (_trimAudioAndEffectCommand != null)
            {
                var exeCmd = _trimAudioAndEffectCommand.Execute();
                cmdModel.Combine(exeCmd);
            }
            // Built here rather than in the constructor, so it is created after this call's trim
            // commands have produced their commands.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                var placeholderMediaCmd = _placeholderMediaCommand.Execute();
                cmdModel.Combine(placeholderMediaCmd);
            }
            foreach (var textAni in _TextAnimationCommandList)
            {
                var exeAniCmd = textAni.Execute();
                cmdModel.Combine(exeAniCmd);
            }
            return cmdModel;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();
            // Undo order differs from Execute: the placeholder is reverted first, then affected
            // clips, the main trim and the text animations.
            if (_placeholderMediaCommand != null)
            {
                var placeholderMediaCmd = _placeholderMediaCommand.UnExecute();
                cmdModel.Combine(placeholderMediaCmd);
            }
            foreach (var trimDelete in _TrimAndDeleteCommand)
            {
                var exeDeleteCmd = trimDelete.UnExecute();
                cmdModel.Combine(exeDeleteCmd);
            }
            if (_trimAudioAndEffectCommand != null)
            {
                var exeCmd = _trimAudioAndEffectCommand.UnExecute();
                cmdModel.Combine(exeCmd);
            }
            foreach (var textAni in _TextAnimationCommandList)
            {
                var exeAniCmd = textAni.UnExecute();
                cmdModel.Combine(exeAniCmd);
            }
            return cmdModel;
        }

        #endregion 指令执行

        #region 指令包含的指令

        /// 初始化指令
        private void InitCommand()
        {
            // The trim is logged from the constructor, whether or not Execute ever runs.
            RecodeOperate(_audioClipContent?.ClipData?.RawModel);
            // Only the main clip's trim receives _isSplit; trims of affected clips always pass
            // false.
            _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(_audioClipContent, _leftChanged, _rightChanged, _isSplit, _afterExecCmd);

            InitAudioTrimDeleteCommand();
            InitTextAnimationCommand();
        }

        private void RecodeOperate(MaterialModel material)
        {
            // A null material still logs, with a null file name in the text.
            _userOperate?.GeneralOperate("trim", "Music Trim:" + material?.FileName);

            _gAService?.RecordBehavior(new MaterialTrimModel());
        }

        /// 初始化音频裁剪和影响片段的裁剪匹配
        private void InitAudioTrimDeleteCommand()
        {
            _TrimAndDeleteCommand = new List<BaseCommand>();
            var audioOperEntities = new List<AudioOperEntity>();
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The logic object is disposed right after the lookup; only the returned entities
                // are kept.
                audioOperEntities = audioLogic.FindTrimDeleteClipByTrim(_audioClipContent, _leftChanged, _rightChanged);
            }
            audioOperEntities.ForEach(operEntity =>
            {
                // Trim maps Change onto the left edge and Shrink onto the right edge. Example:
                // Shrink with Change 20 becomes a trim with (0, 20, false). A zero Change adds
                // nothing, and actions other than Trim, Shrink and Delete are ignored.
                if (operEntity.Action == AudioOperAction.Trim || operEntity.Action == AudioOperAction.Shrink)
                {
                    var lChanged = 0;
                    var rChanged = 0;
                    if (operEntity.Action == AudioOperAction.Trim)
                    {
                        lChanged = operEntity.Change;
                    }
                    if (operEntity.Action == AudioOperAction.Shrink)
                    {
                        rChanged = operEntity.Change;
                    }
                    if (lChanged != 0 || rChanged != 0)
                    {
                        _TrimAndDeleteCommand.Add(new TrimAudioAndEffectCommand(operEntity.ClipContent, lChanged, rChanged, false, _afterExecCmd));
                    }
                } else if (operEntity.Action == AudioOperAction.Delete)
                {
                    _TrimAndDeleteCommand.Add(new DeleteAudioCommand(operEntity.ClipContent, _afterExecCmd));
                }
                return;
            });
        }

        /// 初始化同音频里文字动画的匹配
        private void InitTextAnimationCommand()
        {
            _TextAnimationCommandList = new List<BaseCommand>();
            // Example: leftChanged 10 and rightChanged -40 give changeValue -50, which is passed
            // to the text lookup.
            var changeValue = _rightChanged - _leftChanged;
            if (changeValue == 0)
            {
                return;
            }
            // Only a negative right change continues, so leftChanged 10 with rightChanged 0
            // returns here.
            if (_rightChanged >= 0)
            {
                return;
            }
            var TextAnimationEntities = new List<TextAnimationEntity>();
            using (TrackLogic trackLogic = new TrackLogic())
            {
                TextAnimationEntities = trackLogic.FindTextAnimationByTrimAudio(_audioClipContent, changeValue);
            }
            TextAnimationEntities.ForEach(item =>
           {
               // Trim updates begin and end times; Delete is split by material type into text or
               // animation deletes; any other combination adds nothing. Every child is marked as a
               // batch update.
               if (item.Action == TextAnimationAction.Trim)
               {
                   _TextAnimationCommandList.Add(new UpdateTextAnimationBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, _afterExecCmd)
                   {
                       IsBatchUpdate = true
                   });
               }
               else if (item.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Text && item.Action == TextAnimationAction.Delete)
               {
                   _TextAnimationCommandList.Add(new DeleteTextCommand(item.ClipContent, _afterExecCmd)
                   {
                       IsBatchUpdate = true
                   });
               }
               else if (item.ClipContent.RawModel._Type == SelneTro.Models.MaterialType.Animation && item.Action == TextAnimationAction.Delete)
               {
                   _TextAnimationCommandList.Add(new DeleteAnimationCommand(item.ClipContent, _afterExecCmd)
                   {
                       IsBatchUpdate = true
                   });
               }
               return;
           });
        }

        //指定区域构建占位视频
        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            // The returned command may be null, and every later use checks for that.
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        // 设置选中
        private void SetSelection()
        {
            // The same SelectionEneity instance is cleared and reused on every run, leaving only
            // the trimmed clip selected.
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SelectionChange,
                Selection = _selectionEneity
            });
        }

        #endregion 指令包含的指令
    }
}
