/*
 * Mutes or unmutes the audio of one clip as an undoable command. The fade-in and fade-out lengths
 * are computed once at construction from the clip's current In and Out points. Every Execute or
 * UnExecute then reapplies those fades, together with the new mute state, through
 * MediaLogic.ChangeAudioProperties. Execute applies the requested state and UnExecute applies its
 * opposite. AfterExecuteCmd then refreshes the project, asks for the clip to be redrawn with the
 * resulting mute flag and marks the clip as selected.
 */
using System;

using SelneTro.Communication;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Interface;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Translation;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MuteMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent = null;
        /// <summary>
        /// This is the state requested by the caller. UnExecute applies its negation rather than a
        /// stored earlier state.
        /// </summary>
        private bool _mute;
        private Action<ProjectOperEntity> _afterExecCmd = null;
        private string _executeType;
        /// <summary>
        /// True when the last applied change muted the clip. It is sent as the Tag of the redraw
        /// notice.
        /// </summary>
        private bool _isCloseAudio = false;


        private SelectionEneity _selectionEneity = null;
        private int _fadeIn;
        private int _fadeOut;

        public MuteMediaCommand(AddClipContent clipContent, bool mute, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _mute = mute;
            _afterExecCmd = afterExecCmd;
            _selectionEneity = new SelectionEneity();
            InitFadeInAndFadeOutData();
        }

        private void InitFadeInAndFadeOutData()
        {
            // int.Parse throws a FormatException when In or Out is not an integer string, so
            // construction fails for such a clip.
            int leftChange = int.Parse(_clipContent.In);
            int rightChange = int.Parse(_clipContent.Out);

            using (IMediaLogic mediaLogic = new MediaLogic())
            {
                var fadems = mediaLogic.CalcAudioFadeInOutBySetTrim(_clipContent, leftChange, rightChange, true);
                // When no fade result comes back, both fades stay at 0 for every later mute
                // change.
                if (fadems != null)
                {
                    _fadeIn = fadems.Item1.FadeIn;
                    _fadeOut = fadems.Item1.FadeOut;
                }
            }
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.RedrawClip, ClipContent = _clipContent, Tag = _isCloseAudio });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return ChangeAudioMute(_mute);
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return ChangeAudioMute(!_mute);
        }

        private CommandModel ChangeAudioMute(bool in_bMute)
        {
            CommandModel cmdModel = new CommandModel();
            // The value passed on is 0 when muting and 1 when unmuting. For example, undoing a
            // command built with mute true passes !true, which gives 1.
            int mute = in_bMute == true ? 0 : 1;
            using (IMediaLogic mediaLogic = new MediaLogic())
            {
                cmdModel = mediaLogic.ChangeAudioProperties(_clipContent, mute, _fadeIn, _fadeOut);
            }
            // Example: undoing a mute sets this flag to false, so the redraw is told the audio is
            // open again.
            if (in_bMute == true)
            {
                _isCloseAudio = true;
            }
            else
            {
                _isCloseAudio = false;
            }

            return cmdModel;
        }
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetMarkClip, Selection = _selectionEneity });
        }
    }
}
