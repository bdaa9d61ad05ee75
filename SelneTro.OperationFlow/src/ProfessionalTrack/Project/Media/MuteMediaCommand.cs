/*
 * Mutes or unmutes a clip's audio as one undoable step by setting its audio level to 0 or 1 while
 * keeping its current fades. The fades are computed once in the constructor from the clip's
 * present in and out points. Execute applies the requested state and UnExecute applies the
 * opposite one. After each run, AfterExecuteCmd reports the state that was applied to listeners
 * and refreshes the preview, selection and property panels.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.PreviewService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class MuteMediaCommand : BaseCommand
    {
        #region variable

        private SelneTro.Models.JsonModels.AddClipContent _clipContent;

        private bool _firstExecute = true;

        private bool _mute;
        
        /// <summary>
        /// Holds the mute state that was last applied, not the requested one, so after an undo it
        /// reports the reverse of _mute.
        /// </summary>
        private bool _isCloseAudio;

        /// <summary>
        /// The fade values default to 0 when MediaLogic returns no fade pair.
        /// </summary>
        private int _fadeIn;

        private int _fadeOut;


        #endregion

        #region function

        public MuteMediaCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, bool mute,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _mute = mute;

            InitFadeInAndFadeOutData();
        }

        /// <inheritdoc />
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // The event carries _isCloseAudio, so listeners see the state that was actually
            // applied on both execute and undo.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.OperationClipAudio,
                EventData = new AfterSetMediaMuteEntity
                {
                    ClipContent = _clipContent,
                    Mute = _isCloseAudio
                }
            });
            var seekTime = _clipContent.BeginTime;
            // On the first run only the property panel is updated; seeking, reselecting and
            // updating the preview happen only on undo or redo.
            if (!_firstExecute)
            {
                PreviewSeek(seekTime, true);
                await SetSelection();
                await UpdatePreviewEdit(seekTime, _clipContent.ID);
            }
            await UpdatePropertyEdit(_clipContent);
            _firstExecute = false;
        }
        private async Task UpdatePropertyEdit(SelneTro.Models.JsonModels.AddClipContent clipContent)
        {
            var lstSelection = new List<PropertyEditEntity> { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(lstSelection, !_firstExecute);
        }

        /// <inheritdoc />
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <inheritdoc />
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            return ChangeAudioMute(_mute);
        }

        /// <inheritdoc />
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            return ChangeAudioMute(!_mute);
        }

        private void InitFadeInAndFadeOutData()
        {
            var nFrameIn = int.Parse(_clipContent.In);
            var nFrameOut = int.Parse(_clipContent.Out);
            using (var logic = new MediaLogic())
            {
                // Passing the unchanged in and out points asks for the fades that match the
                // current trim. Both fade values are taken from the first model of the pair.
                var nPair = logic.CalcAudioFadeInOutBySetTrim(_clipContent, nFrameIn, nFrameOut);
                if (nPair != null)
                {
                    _fadeIn = nPair.Item1.FadeIn;
                    _fadeOut = nPair.Item1.FadeOut;
                }
            }
        }

        private CommandModel ChangeAudioMute(bool in_bMute)
        {
            var strRet = new CommandModel();
            // A level of 0 mutes; 1 restores full level. The stored fades are passed each time, so
            // muting leaves them intact.
            var level = in_bMute ? 0 : 1;
            using (var logic = new MediaLogic())
            {
                strRet = logic.ChangeAudioProperties(_clipContent, level, _fadeIn, _fadeOut, false);
            }

            if (in_bMute)
            {
                _isCloseAudio = true;
            }
            else
            {
                _isCloseAudio = false;
            }

            return strRet;
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.AddSelection,
                EventData = Selections
            });
        }
        #endregion
    }
}
