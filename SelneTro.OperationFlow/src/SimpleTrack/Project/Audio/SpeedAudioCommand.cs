/*
 * Changes an audio clip's speed and reverse state and can undo the change. Both the new and the
 * original speed, length, real-speed and reverse values are kept, so Execute applies the new set
 * and UnExecute applies the originals through AudioLogic.SpeedAudio. The first SetSpeed also
 * creates a TrimEffectCommand, which then runs after the speed change in both directions.
 * AfterExecuteCmd reports AudioSpeed with a (reverse, speed) tuple for the values that were
 * applied.
 */
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using System;
using System.IO;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 音频速度(修改速度要修改特效)
    /// <summary>
    /// 音频速度
    /// </summary>
    internal class SpeedAudioCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        /// <summary>
        /// Each value has a src counterpart holding the state that UnExecute restores.
        /// </summary>
        private double _speed;
        private double _srcSpeed;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        private int _speedLength;
        private int _srcSpeedLength;
        private bool _reverse;
        private bool _srcReverse;

        private double _realSpeedValue;
        private double _srcRealSpeedValue;
        /// <summary>
        /// Created lazily by the first SetSpeed and reused after that.
        /// </summary>
        private TrimEffectCommand _trimEffectCommand;

        /// 音频速度(修改速度要修改特效)
        /// <summary>
        /// 音频速度
        /// </summary>
        /// <param name="audioClipContent">音频 clip 内容</param>
        /// <param name="speed">音频速度</param>
        /// <param name="speedLength">裁剪速度</param>
        /// <param name="srcSpeed">原音频速度</param>
        /// <param name="srcSpeedLength">原裁剪速度</param>
        /// <param name="reverse">反转速度</param>
        /// <param name="srcReverse">原反转速度</param>
        /// <param name="realSpeedValue">真实速度</param>
        /// <param name="srcRealSpeedValue">原真实增加值</param>
        public SpeedAudioCommand(AudioClipContent audioClipContent, double speed, int speedLength, double srcSpeed, int srcSpeedLength,
            bool reverse, bool srcReverse, double realSpeedValue, double srcRealSpeedValue, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _speed = speed;
            _srcSpeed = srcSpeed;
            _speedLength = speedLength;
            _srcSpeedLength = srcSpeedLength;
            _reverse = reverse;
            _srcReverse = srcReverse;

            _realSpeedValue = realSpeedValue;
            _srcRealSpeedValue = srcRealSpeedValue;

            _afterExecCmd = afterExecCmd;

            // Logging happens at construction only when the speed is not 1 and differs from the
            // original. Example: speed 2 from source 1 logs "fast speed", while returning to 1
            // from 2 logs nothing.
            if (_speed != 1 && _speed != _srcSpeed)
            {
                RecodeSpeedOperate(audioClipContent.ClipData.RawModel);
            }

            // Logs only when reverse is being switched on and the resource is not already
            // reversed.
            if (_reverse && audioClipContent.ClipData.Resource.GetIsReverse() != _reverse)
            {
                RecodeReverseOperate(audioClipContent.ClipData.RawModel);
            }
        }

        private void RecodeSpeedOperate(SelneTro.Models.MaterialModel material)
        {
            // Any speed at or below 1 counts as slow; for example, 0.5 logs "slow speed".
            bool isFast = _speed > 1;
            _userOperate?.GeneralOperate((isFast ? "fast" : "slow") + " speed", string.Format("Music Speed({0}):{1}", _speed, material.FileName));

            _gAService?.RecordBehavior(new MaterialSpeedModel(isFast));
        }

        private void RecodeReverseOperate(SelneTro.Models.MaterialModel material)
        {
            // Unlike the speed log, the file name here comes from SourceFileAddress through
            // Path.GetFileName.
            string fileName = Path.GetFileName(material.SourceFileAddress);
            _userOperate?.GeneralOperate("reverse", "Music Reverse:" + fileName);

            _gAService?.RecordBehavior(new MaterialReverseModel(false));
        }

        /// <inheritdoc />

        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            // Example: after an undo the Tag is (_srcReverse, _srcSpeed); otherwise it is
            // (_reverse, _speed).
            double speedValue = _speed;
            bool reverseValue = _reverse;
            if (_executeType == "UnExecute")
            {
                speedValue = _srcSpeed;
                reverseValue = _srcReverse;
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioSpeed,
                AudioClipContent = _audioClipContent,
                Tag = Tuple.Create(reverseValue, speedValue)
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
            var stCmd = new CommandModel();
            // SetSpeed runs first because it creates _trimEffectCommand; on the first Execute the
            // null check below therefore already finds the command and runs it in the same call.
            SetSpeed(_speedLength, _speed, _realSpeedValue, _reverse, stCmd);

            if (_trimEffectCommand != null)
            {
                var exeCmd = _trimEffectCommand.Execute();
                stCmd.Combine(exeCmd);
            }
            return stCmd;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var stCmd = new CommandModel();
            // If UnExecute runs before any Execute, this call creates the trim-effect command and
            // then immediately undoes it.
            SetSpeed(_srcSpeedLength, _srcSpeed, _srcRealSpeedValue, _srcReverse, stCmd);

            if (_trimEffectCommand != null)
            {
                var exeCmd = _trimEffectCommand.UnExecute();
                stCmd.Combine(exeCmd);
            }
            return stCmd;
        }

        #endregion 指令执行

        #region 指令包含的指令

        // 设置速度
        private void SetSpeed(int speedLength, double speedValue, double realSpeedValue, bool reverse, CommandModel stCmd)
        {
            // Each call creates and disposes its own logic object; only the combined CommandModel
            // leaves this method.
            using (AudioLogic logic = new AudioLogic())
            {
                var cmd = logic.SpeedAudio(_audioClipContent, speedLength, speedValue, realSpeedValue, reverse);
                stCmd.Combine(cmd);
                if (_trimEffectCommand == null)
                {
                    _trimEffectCommand = new TrimEffectCommand(_audioClipContent, false, _afterExecCmd);
                }
            }
        }

        #endregion 指令包含的指令
    }
}
