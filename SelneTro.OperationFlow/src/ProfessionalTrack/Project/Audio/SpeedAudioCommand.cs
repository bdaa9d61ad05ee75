/*
 * Changes an audio clip's speed, speed length and reverse state, and restores the earlier values
 * on undo. The constructor keeps both the target and the source values, and logs the speed or
 * reverse operation once, when the command is built. Execute and UnExecute each call
 * AudioLogic.SpeedAudio with their set of values and then run the matching direction of a
 * TrimEffectCommand on the clip. AfterExecuteCmd pushes the clip's begin and end times to the UI.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 倍速音频素材命令
    /// </summary>
    internal class SpeedAudioCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;
        private double _speed;
        private double _srcSpeed;
        private int _speedLength;
        private int _srcSpeedLength;
        private bool _reverse = false;
        private bool _srcReverse = false;
        private double _realSpeedValue;
        private double _srcRealSpeedValue;

        /// <summary>
        /// Created lazily by the first SetSpeed call, so it is always set by the time Execute or
        /// UnExecute reaches its null check.
        /// </summary>
        private TrimEffectCommand _trimEffectCommand;

        public SpeedAudioCommand(AddClipContent audioClipContent, double speed, int speedLength, double srcSpeed, int srcSpeedLength, bool reverse, bool srcReverse, double realSpeedValue, double srcRealSpeedValue, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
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

            // Only a real speed change is logged: e.g. 2 after 1 is logged, while a speed of 1 or
            // an unchanged speed is not.
            if (_speed != 1 && _speed != _srcSpeed)
            {
                RecodeSpeedOperate(audioClipContent.RawModel);
            }
            // Only switching reverse on is logged, and only when the resource is not already
            // reversed.
            if (_reverse && ClipHelper.GetIsReverse(audioClipContent.Resource) != _reverse)
            {
                RecodeReverseOperate(audioClipContent.RawModel);
            }
        }

        private void RecodeSpeedOperate(Models.MaterialModel material)
        {
            // Any speed above 1 is logged as "fast speed" and anything else, e.g. 0.5, as "slow
            // speed".
            var bIsFast = _speed > 1;
            UserOperate?.GeneralOperate((bIsFast ? "fast" : "slow") + " speed", $"Music Speed({_speed}):{material.FileName}", false);

            GaService?.RecordBehavior(new MaterialSpeedModel(bIsFast));
        }

        private void RecodeReverseOperate(Models.MaterialModel material)
        {
            // Only the file name of the source path goes into the log text.
            var fileName = Path.GetFileName(material.SourceFileAddress);
            UserOperate?.GeneralOperate("reverse", $"Music Reverse:{fileName}", false);
            GaService?.RecordBehavior(new MaterialReverseModel(false));
        }

        public override void AfterExecuteCmd()
        {
            // 坐标轴可能不一致
            NotifyUiBeginEndTime(_audioClipContent, Models.Model.EnumType.TimeLineItemType.Audio);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            SetSpeed(_speedLength, _speed, _realSpeedValue, _reverse, stCmd);
            if (_trimEffectCommand != null)
            {
                var effectCommand = _trimEffectCommand.Execute();
                stCmd.Combine(effectCommand);
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            // Undo replays SpeedAudio with the source values rather than inverting the change, so
            // it restores reverse and length as well as speed.
            SetSpeed(_srcSpeedLength, _srcSpeed, _srcRealSpeedValue, _srcReverse, stCmd);
            if (_trimEffectCommand != null)
            {
                var effectCommand = _trimEffectCommand.UnExecute();
                stCmd.Combine(effectCommand);
            }
            return stCmd;
        }

        private void SetSpeed(int speedLength, double speedValue, double realSpeedValue, bool reverse, CommandModel stCmd)
        {
            using (var audioLogic = new AudioLogic())
            {
                var commandModel = audioLogic.SpeedAudio(_audioClipContent, speedLength, speedValue, realSpeedValue, reverse);
                stCmd.Combine(commandModel);

                // This is built after the first SpeedAudio call has been issued, and is then
                // reused by both directions.
                if (_trimEffectCommand == null)
                {
                    _trimEffectCommand = new TrimEffectCommand(_audioClipContent, false, AfterExecCmd);
                }
            }
        }
    }
}
