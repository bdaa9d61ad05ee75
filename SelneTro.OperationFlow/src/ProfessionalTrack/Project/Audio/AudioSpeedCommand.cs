/*
 * Builds one undoable command that changes an audio clip's speed and reverse flag and moves other
 * clips affected by the change. At construction it creates a SpeedAudioCommand holding both the
 * new and original values, then asks AudioLogic which clips must be repositioned for the new real
 * speed and length. Each Move result becomes an UpdateBeginEndTimeCommand. Execute and UnExecute
 * emit the speed command first and then the moves, in the same order both ways, and
 * AfterExecuteCmd notifies them before seeking, refreshing properties and reselecting the clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.Helper;
using SelneTro.Infrastructure.Helpers;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    internal class AudioSpeedCommand : BaseCommand
    {
        //入参
        private AddClipContent _audioClipContent;
        private double _speed;
        private double _srcSpeed;
        /// <summary>
        /// Holds the value after TimeConverter.GetOut, while _srcSpeedLength keeps the value as
        /// passed; InitAfterCommand uses this converted length.
        /// </summary>
        private int _speedLength;
        private int _srcSpeedLength;
        private bool _reverse;
        /// <summary>
        /// Read from the clip's resource when the command is built, not given by the caller, so
        /// undo restores the state at that moment.
        /// </summary>
        private bool _srcReverse;
        private double _realSpeedValue;
        private double _srcRealSpeedValue;

        private SpeedAudioCommand _speedAudioCommand;
        private List<BaseCommand> _lstCommand;
        /// <summary>
        /// Set from the clip's BeginTime after each execute or undo and used for the preview seek.
        /// </summary>
        private int _seekTime;

        public AudioSpeedCommand(
            AddClipContent audioClipContent, double speed, double srcSpeed, double srcRealSpeedValue, int srcSpeedLength, int speedLength, double realSpeedValue, bool reverse,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _speed = speed;
            _srcSpeed = srcSpeed;
            _srcRealSpeedValue = srcRealSpeedValue;
            _srcSpeedLength = srcSpeedLength;
            _speedLength = TimeConverter.GetOut(speedLength);
            _realSpeedValue = realSpeedValue;
            _reverse = reverse;
            _srcReverse = ClipHelper.GetIsReverse(_audioClipContent.Resource);

            InitCommand();
        }

        /// <summary>
        /// Runs the speed command's notification before the moved clips', then seeks to the clip
        /// start, updates its properties and selects it.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _speedAudioCommand?.AfterExecuteCmd();

            //调整其他片段
            foreach (var item in _lstCommand)
            {
                item.AfterExecuteCmd();
            }

            _seekTime = _audioClipContent.BeginTime;
            PreviewSeek(_seekTime, true, LimitUpgradeAction.AudioSpeed);

            await UpdatePropertyEdit();
            await SetSelection();
        }

        private async Task UpdatePropertyEdit()
        {
            var lstProperty = new List<PropertyEditEntity>
            {
                new PropertyEditEntity(_audioClipContent)
            };
            await UpdatePropertyEdit(lstProperty, true);
        }

        /// <summary>
        /// cpp加载项目回调由子类实现;
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// The speed change comes before the moves, and the placeholder is appended last.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var jsonCommands = new CommandModel();
            if (_speedAudioCommand != null)
            {
                jsonCommands.Combine(_speedAudioCommand.Execute());
            }
            foreach (var item in _lstCommand)
            {
                jsonCommands.Combine(item.Execute());
            }
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        /// <summary>
        /// Uses the same order as Execute: the speed undo first, then each move's undo in list
        /// order.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var jsonCommands = new CommandModel();
            if (_speedAudioCommand != null)
            {
                jsonCommands.Combine(_speedAudioCommand.UnExecute());
            }
            foreach (var item in _lstCommand)
            {
                jsonCommands.Combine(item.UnExecute());
            }
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        /// <summary>
        /// The speed command must exist before InitAfterCommand, which uses the same new speed and
        /// length values.
        /// </summary>
        private void InitCommand()
        {
            _speedAudioCommand = new SpeedAudioCommand(_audioClipContent, _speed, _speedLength, _srcSpeed, _srcSpeedLength, _reverse, _srcReverse,
                _realSpeedValue, _srcRealSpeedValue, AfterExecCmd);
            InitAfterCommand();
        }

        /// <summary>
        /// Only entries with action Move produce commands; AudioLogic entries with any other action
        /// are dropped.
        /// </summary>
        private void InitAfterCommand()
        {
            _lstCommand = new List<BaseCommand>();
            List<AudioOperEntity> lstAudioOperEntity = new List<AudioOperEntity>();
            using (var audioLogic = new AudioLogic())
            {
                // Computed once, when the command is created, from the project state at that
                // moment.
                lstAudioOperEntity = audioLogic.FinAudioOperBySpeed(_audioClipContent, _realSpeedValue, _speedLength);
            }
            lstAudioOperEntity.ForEach(item =>
            {
                if (item.Action == AudioOperAction.Move)
                    _lstCommand.Add(new UpdateBeginEndTimeCommand(item.ClipContent, item.BeginTime, item.EndTime, AfterExecCmd));
            });

        }

        /// <summary>
        /// Makes the changed clip the only selection and raises SelectionChange through the
        /// callback when one exists.
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_audioClipContent));
            if (AfterExecCmd != null)
                await AfterExecCmd(new ProfessionalTrackEventEntity
                {
                    EventType = ProfessionalTrackEventType.SelectionChange,
                    EventData = Selections
                });
        }
    }
}
