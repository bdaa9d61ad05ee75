/*
 * A command that sets an audio clip's gain, fade-in and fade-out through MediaLogic and returns
 * the resulting CommandModel; undo reapplies the source values with the same path. Execute and
 * UnExecute both go through ChangeAudioProperties, which also records whether the applied gain is
 * zero. AfterExecuteCmd reads that flag for the mute event, so it has to run after Execute or
 * UnExecute. On redo and undo it also seeks the preview, reselects the clip and refreshes the
 * preview, and the property panel is refreshed on every run.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 修改音频属性
    /// </summary>
    class AudioEditCommand : BaseCommand
    {
        /// <summary>
        /// Changes a clip's gain and fades; undo restores the values captured at construction.
        /// </summary>
        private AddClipContent _stClipContent;
        /// <summary>
        /// Values that UnExecute reapplies, parsed from the source model in the constructor.
        /// </summary>
        private MedisAudioPropertiesStruct _srcAudio;
        /// <summary>
        /// Values that Execute applies, parsed from the changed model.
        /// </summary>
        private MedisAudioPropertiesStruct _changeAudio;
        /// <summary>
        /// Rewritten on each Execute or UnExecute, so it always matches the gain of the most recent
        /// run.
        /// </summary>
        private bool _isCloseAudio;
        /// <summary>
        /// Forwarded unchanged to MediaLogic in both directions.
        /// </summary>
        private bool _isTrim = false;
        /// <summary>
        /// True only until the first AfterExecuteCmd completes.
        /// </summary>
        private bool _firstExecute = true;

        public AudioEditCommand(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel
            , Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd, bool isTrim = false)
            : base(afterExecCmd)
        {
            _stClipContent = stClipContent;
            // VolumeGain is parsed with double.Parse, so a non-numeric value throws in the
            // constructor.
            _srcAudio = new MedisAudioPropertiesStruct { Gain = double.Parse(srcPropertiesModel.VolumeGain, System.Globalization.CultureInfo.InvariantCulture), FadeIn = srcPropertiesModel.FadeIn, FadeOut = srcPropertiesModel.FadeOut };
            _changeAudio = new MedisAudioPropertiesStruct { Gain = double.Parse(changePropertiesModel.VolumeGain, System.Globalization.CultureInfo.InvariantCulture), FadeIn = changePropertiesModel.FadeIn, FadeOut = changePropertiesModel.FadeOut };

            _isTrim = isTrim;
        }

        #region 命令执行后
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // The mute event's task is not awaited, so the steps below can run before its handler
            // finishes.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.PTAfterSetMediaMute,
                EventData = new AfterSetMediaMuteEntity { ClipContent = _stClipContent, Mute = _isCloseAudio }
            });
            // Captured before any await, so the seek and preview use the begin time as it was on
            // entry.
            int seekTime = _stClipContent.BeginTime;
            // On the first run the caller has already set seek, selection and preview, so only the
            // property panel refreshes; redo and undo refresh all of them.
            if (!_firstExecute)
            {
                PreviewSeek(seekTime);
                await SetSelection();
                await UpdatePreviewEdit(seekTime, _stClipContent.ID, false);
            }
            await UpdatePropertyEdit();
            _firstExecute = false;
        }


        private async System.Threading.Tasks.Task SetSelection()
        {
            Selections.Clear();
            var selectModel = new SelectedOperEntity(_stClipContent);
            Selections.Add(selectModel);
            // With no callback, the ?? supplies a completed task so the await still has a task to
            // wait on.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.PTSelectOverlay, EventData = Selections }) ?? System.Threading.Tasks.Task.CompletedTask);
        }

        private async System.Threading.Tasks.Task UpdatePropertyEdit()
        {
            var lstPropertyEdit = new System.Collections.Generic.List<PropertyEditEntity> { new PropertyEditEntity(_stClipContent) };
            // Passes false on the first run and true on every later redo or undo.
            await UpdatePropertyEdit(lstPropertyEdit, !_firstExecute);
        }

        #endregion


        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut);
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut);
        }

        private CommandModel ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut)
        {
            CommandModel stCmd = new CommandModel();
            using (var logic = new MediaLogic())
            {
                // The CommandModel from MediaLogic replaces the empty one created above.
                stCmd = logic.ChangeAudioProperties(_stClipContent, in_dGain, in_iFadeIn, in_iFadeOut, _isTrim);
            }
            // Zero gain is reported as muted in the PTAfterSetMediaMute event; any other gain as
            // unmuted.
            if (in_dGain == 0)
            {
                _isCloseAudio = true;
            }
            else
            {
                // For example, undoing a change from gain 1.0 to 0 reapplies 1.0, so the next
                // event reports Mute as false.
                _isCloseAudio = false;
            }
            return stCmd;
        }
    }
}
