/*
 * Builds one undoable command that changes the speed of a main-track clip, reverses it, or does
 * both. The constructor logs the user action, computes the clip's length before and after the
 * change, and creates child commands. These are a speed command, an audio-fade command for videos,
 * and begin/end-time commands for the clips that follow and, when asked, for related segments.
 * Execute and UnExecute run the children in the same order and merge their results into one
 * CommandModel, with a placeholder appended. AfterExecuteCmd then refreshes the project, seeks the
 * preview and updates the editors, using _firstExecute to tell the first run apart from redo and
 * undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    /// <summary>
    /// 设置主轨变速
    /// </summary>
    internal class MainTrackMediaSpeedCommand : BaseCommand
    {
        #region private field
        /// <summary>
        /// Cleared at the end of AfterExecuteCmd, so only the first run skips re-selecting the clip
        /// and passes false to the property-edit update.
        /// </summary>
        private bool _firstExecute = true;  //第一次执行命令
        private readonly AddClipContent _clipContent;
        private readonly bool _reverse;
        private readonly double _speed;
        /// <summary>
        /// Speed the clip had before this command, read from its resource. It is compared with the
        /// new speed for logging, and length calculation and the speed command also use it.
        /// </summary>
        private readonly double _srcSpeed;
        private AudioEditCommand _audioEditCommand;
        /// <summary>
        /// Filled by InitAfterCommand. It runs after the speed and audio children in both Execute
        /// and UnExecute.
        /// </summary>
        private List<BaseCommand> _subCommands;
        private int _speedLength; // 速率调整后长度
        private SpeedMediaCommand _speedMediaCommand;
        private int _srcSpeedLength; // 原始速率属性长度
        /// <summary>
        /// When true, segments attached to the clip are also moved by the length change.
        /// </summary>
        private bool _sliceRelational;
        #endregion
        public MainTrackMediaSpeedCommand(AddClipContent clipContent, double speed, bool reverse, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _speed = speed;
            _reverse = reverse;
            // Must be read before InitCommand, because CalcSpeedLength depends on it.
            _srcSpeed = ClipHelper.GetSpeed(_clipContent.Resource);
            _sliceRelational = sliceRelational;
            RecodeUserOper();
            InitCommand();
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _speedMediaCommand?.AfterExecuteCmd();
            _audioEditCommand?.AfterExecuteCmd();
            // Child hooks run before the seek, so the preview jumps to the clip's updated state.
            _subCommands.ForEach(t => t.AfterExecuteCmd());
            var seekTime = _clipContent.BeginTime;
            //预览全局进度跳转
            PreviewSeek(seekTime, true, LimitUpgradeAction.Execute);
            //非第一次执行命令时,选中素材
            if (!_firstExecute)
            {
                await SetSelection();
            }
            //更新预览编辑/属性编辑
            await UpdatePreviewEdit(seekTime, _clipContent.ID, false, true);
            await UpdatePropertyEdit();
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            var entities = new List<PropertyEditEntity>{new PropertyEditEntity(_clipContent)};
            // On later runs the flag passed here becomes true.
            await UpdatePropertyEdit(entities, !_firstExecute);
        }

        /// <summary>
        /// Intentionally empty: this command takes no action on messages from the native side.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 主轨变速执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            stCmd.Combine(_speedMediaCommand?.Execute(), _speedMediaCommand?.SendToCpp);
            stCmd.Combine(_audioEditCommand?.Execute(), _audioEditCommand?.SendToCpp);
            _subCommands.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            // A placeholder is appended in both directions, after all child results.
            stCmd.Combine(AppendPlaceholder(), true);
            return stCmd;
        }
        /// <summary>
        /// 主轨变速反向执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            stCmd.Combine(_speedMediaCommand?.UnExecute(), _speedMediaCommand?.SendToCpp);
            stCmd.Combine(_audioEditCommand?.UnExecute(), _audioEditCommand?.SendToCpp);
            // Sub-commands are undone in the same order as they were executed, not in reverse.
            _subCommands.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            stCmd.Combine(AppendPlaceholder(), true);
            return stCmd;
        }

        private void RecodeUserOper()
        {
            if (_reverse)
            {
                UserOperate?.GeneralOperate("reverse", $"Video Reverse:{_clipContent.RawModel.FileName}", false);
                GaService?.RecordBehavior(new MaterialReverseModel(true));
            }
            // Logged only when the new speed is not 1 and differs from the original. For example,
            // 1.0 to 2.0 logs "fast speed", 1.0 to 0.5 logs "slow speed", and 2.0 back to 1.0 logs
            // nothing.
            if (_speed!=1d&&_speed != _srcSpeed)
            {
                var up = _speed > 1;
                UserOperate?.GeneralOperate($"{(up?"fast":"slow")} speed", $"Video Speed({_speed}):{_clipContent.RawModel.FileName}", false);
                GaService?.RecordBehavior(new MaterialSpeedModel(up));
            }
        }

        private void InitCommand()
        {
            // Must exist before InitAfterCommand adds to it.
            _subCommands=new List<BaseCommand>();
            // Both lengths must be set before the speed command and the audio and after-clip
            // calculations use them.
            CalcSpeedLength();
            _speedMediaCommand=new SpeedMediaCommand(_clipContent, _speed, _speedLength, _srcSpeed, _srcSpeedLength,
                _reverse,AfterExecCmd);
            InitUpdateMediaAudioPropertiesCommand();
            InitAfterCommand();
        }

        private void InitAfterCommand()
        {
            using var logic = new MediaLogic();
            // 更新变速后的边起始截止时间
            var updateBeginEndTime = logic.CalcMediaSpeedAndReverse(_clipContent, 
                _speed,_srcSpeedLength, _speedLength, _reverse);
            // A null result leaves _subCommands empty, so neither following clips nor segments are
            // updated.
            if (updateBeginEndTime == null)
            {
                return;
            }
            var clipBeginTime=updateBeginEndTime.Item1;
            var afterEndTime = updateBeginEndTime.Item2;
            // Frame change in clip length. For example, a new span of 150 frames against a
            // Duration of 300 gives -150, and following clips are shifted by that amount.
            var change = TimeConverter.GetFPSLength(afterEndTime - clipBeginTime) - _clipContent.Duration;

            // 更新其他主轨上相关个数
            var updatedClips = logic.UpdateAfterClipBeginEndTime(_clipContent, change);
            // 如果分段相关,修改分段信息
            if (_sliceRelational)
            {
                UpdateRelationalSegments(change);
            }
            UpdateAfterMainClip(updatedClips);
        }

        private void UpdateRelationalSegments(int change)
        {
            var copy=SegmentCopy.From(_clipContent);
            var calc = new TrimAttachRelationalSegments(copy, 0, change, null);
            // Keeps only segments whose begin or end time actually moved, so unchanged segments
            // produce no command.
            var segments=calc.GetSegments().Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime).ToList();
            foreach (var copyItem in segments)
            {
                var addCmd=ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(copyItem, AfterExecCmd);
                // A null command from the helper is skipped.
                if (addCmd != null)
                {
                    _subCommands.Add(addCmd);
                }
            }
        }

        /// <summary>
        /// 主轨片段变速后,需要修改修改主轨片段信息
        /// </summary>
        /// <param name="updatedClips"></param>
        private void UpdateAfterMainClip(List<TrackClipOperEntity> updatedClips)
        {
            foreach (var item in updatedClips)
            {
                // Each following clip gets a command with the new begin and end times computed by
                // UpdateAfterClipBeginEndTime.
                _subCommands.Add(new UpdateBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, AfterExecCmd)
                {
                    //播放器在等待cmd的update recv message,如果再发消息给cpp会报错
                    SendToCpp = false
                });
            }
        }

        private void InitUpdateMediaAudioPropertiesCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> srcAudio = null;
            // Only videos get an audio fade recalculation. For other media, or when the logic
            // returns null, _audioEditCommand stays null and the null-conditional calls in Execute
            // and UnExecute skip it.
            if (_clipContent.RawModel.Category == MediaType.Videos)
            {
                using var logic = new MediaLogic();
                srcAudio = logic.CalcAudioFadeInOutBySetSpeed(_clipContent,_speed,  _srcSpeedLength, _speedLength,
                    _reverse);
            }
            //编辑音频属性参数
            if (srcAudio!=null)
            {
                _audioEditCommand=new AudioEditCommand(_clipContent, srcAudio.Item1, srcAudio.Item2, AfterExecCmd,false);
            }
        }

        /// <summary>
        /// 计算速度修改后的属性长度
        /// </summary>
        private void CalcSpeedLength()
        {
            // 变速后及原来速度属性的长度
            _speedLength = _speed == 1
                ? _clipContent.RawModel.FpsLength
                : GetSpeedPropertyLength(_clipContent, _speed);
            // A speed of exactly 1 uses the raw FpsLength, and any other speed asks the helper.
            // The original length calls the helper without a speed, so the default 0 is passed.
            _srcSpeedLength = _srcSpeed == 1
                ? _clipContent.RawModel.FpsLength
                : GetSpeedPropertyLength(_clipContent);
        }
        /// <summary>
        /// 变速后速度属性的长度
        /// </summary>
        /// <returns></returns>
        private int GetSpeedPropertyLength(AddClipContent addClip, double speed=0)
        {
            // The speed argument passes through unchanged, including the default 0 used for the
            // original length.
            return ClipHelper.GetSpeedPropertyLength(addClip, speed, false);
        }
        /// <summary>
        /// 影响选中的素材
        /// </summary>
        /// <returns></returns>
        private async Task SetSelection()
        {
            // Replaces any current selection with just this clip before raising a Speed event with
            // it.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.Speed,
                EventData = Selections
            });
        }
    }
}
