/*
 * Trims a main-track clip's left and right edges through MediaLogic.TrimMainClip; undo applies the
 * negated amounts to the same clip. When the trim changes the audio fades, the constructor
 * prepares an AudioEditCommand from the calculated old and new fade settings. That command runs
 * after the trim in both directions. The clip is registered for the property panel and the
 * selection when the command is built.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    class MedisTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// Passed inverted to the fade calculation, so a split trim calls it with false.
        /// </summary>
        private bool _isSplit;
        AudioEditCommand _medisAudioEditCommand;
        UpdateTrackTransitionCommand _updateTrackTransitionCommand;
        public MedisTrimCommand(AddClipContent clipContent, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd, bool isSplit=false)
            :base(afterExecCmd)
        {
            this._clipContent = clipContent;
            this._trimLeft = trimLeft;
            this._trimRight = trimRight;
            this._isSplit = isSplit;
            UpdateMedisAudioCommand();
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
            Selections.Add(new SelectedOperEntity(_clipContent));
        }

        public override void AfterExecuteCmd()
        {
            _medisAudioEditCommand?.AfterExecuteCmd();
            NotifyUiBeginEndTime(_clipContent, Models.Model.EnumType.TimeLineItemType.Clip);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 执行命令  
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            // The trim result comes first, and the audio edit is combined after it.
            var result = Trim(_trimLeft, _trimRight);
            if (_medisAudioEditCommand != null)
            {
                result.Combine(_medisAudioEditCommand.Execute(), true);
            }
            return result;
        }

        /// <summary>
		/// 撤销   
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            // Undo trims by the negated amounts, then undoes the audio edit. This relies on the
            // clip being in the state Execute left it in.
            var result = Trim(-_trimLeft, -_trimRight);
            if (_medisAudioEditCommand != null)
            {
                result.Combine(_medisAudioEditCommand.UnExecute(), true);
            }
            return result;
        }

        /// <summary>
        /// 裁剪
        /// </summary>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        private CommandModel Trim(int trimLeft, int trimRight)
        {
            using (var logic = new MediaLogic())
            {
                return logic.TrimMainClip(_clipContent, trimLeft, trimRight);
            }
        }

        private void UpdateMedisAudioCommand()
        {
            // Fade settings are computed once, from the clip's in and out points before trimming.
            // Example: In 0, Out 300, trims 30 and -50 give 30 and 250.
            var inTime = int.Parse(_clipContent.In);
            var outTime = int.Parse(_clipContent.Out);

            var afterInTime = inTime + _trimLeft;
            var afterOutTime = outTime + _trimRight;

            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> audioEditModel = null;
            using (var mediaLogic = new MediaLogic())
            {
                audioEditModel = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, afterInTime, afterOutTime, !_isSplit);
            }
            // No audio command is built when the calculation returns null, and Execute, UnExecute
            // and AfterExecuteCmd then skip it.
            if (audioEditModel != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_clipContent, audioEditModel.Item1, audioEditModel.Item2, null, true);
            }
        }
    }
}
