/*
 * Moves an audio clip to a new begin time. The original begin time and in and out points are
 * captured at construction, so undo can restore the position and both points. Execute calls
 * MoveClip with the new begin and end, and UnExecute calls the overload that takes in and out.
 * Both directions report MoveAudio through the callback.
 */
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 移动音频片段
    /// <summary>
    /// 移动音频片段
    /// </summary>
    internal class MoveAudioCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        private int _beginTime;
        private int _endTime;
        private int _srcBeginTime;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        private int _clipIn;
        private int _clipOut;

        /// 移动音频片段
        /// <summary>
        /// 移动音频片段
        /// </summary>
        /// <param name="audioClipContent">音频 cip 内容</param>
        /// <param name="beginTime">音频开始位置</param>
        /// <param name="endTime">音频结束位置</param>
        public MoveAudioCommand(AudioClipContent audioClipContent, int beginTime, int endTime, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _beginTime = beginTime;
            _endTime = endTime;
            _afterExecCmd = afterExecCmd;
            // Captured in the constructor, so the command must be created before the clip is
            // changed; the undo values are then the clip's values at that point.
            _srcBeginTime = _audioClipContent.ClipData.BeginTime;
            // In and Out are strings, and int.Parse throws FormatException if either is not
            // integer text.
            _clipIn = int.Parse(_audioClipContent.ClipData.In);
            _clipOut = int.Parse(_audioClipContent.ClipData.Out);
        }

        /// <inheritdoc />

        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.MoveAudio,
                AudioClipContent = _audioClipContent
            });
        }

        /// 指令操作Cpp之后
        public override void AfterCPPCmd(string msg)
        {
        }

        /// 执行
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            // The forward move uses the stored _endTime together with the target begin time.
            Move(_beginTime, stCmd);
            return stCmd;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            // The undo passes no end time; it restores the begin time and the in and out captured
            // in the constructor.
            Move(_srcBeginTime, stCmd, _clipIn, _clipOut);
            return stCmd;
        }

        #endregion 指令执行

        #region 指令包含的指令

        // 移动
        private void Move(int beginTime, CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.MoveClip(_audioClipContent, beginTime, _endTime));
            }
        }

        // 移动 重写为了取消撤销，音频移动后入点置为 0
        private void Move(int beginTime, CommandModel stCmd, int newIn, int newOut)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.MoveClip(_audioClipContent, beginTime, newIn, newOut));
            }
        }

        #endregion 指令包含的指令
    }
}
