/*
 * Keeps a clip's audio gain and fade values from before and after an edit, so the change can be
 * applied and undone. The constructor turns both edit models into property structs. Execute sends
 * the new values and UnExecute sends the old ones, both through one helper. That helper gets the
 * command to send from the media logic and records whether the gain it sent was zero.
 * AfterExecuteCmd then refreshes the project and reports the clip and that flag through the
 * optional callback.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// Undoable change of one clip's audio gain and fades.
    /// </summary>
    class AudioEditCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        /// <summary>
        /// Values before the edit, which UnExecute sends back.
        /// </summary>
        private MedisAudioPropertiesStruct _srcAudio;
        /// <summary>
        /// Values after the edit, which Execute sends on the first run and on redo.
        /// </summary>
        private MedisAudioPropertiesStruct _changeAudio;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Rewritten on every Execute or UnExecute and read only by AfterExecuteCmd, so it
        /// describes whichever ran last; false until either runs.
        /// </summary>
        private bool _isCloseAudio;
        

        public AudioEditCommand(AddClipContent stClipContent,
            AudioEditPropertiesModel srcPropertiesModel,
            AudioEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            // VolumeGain strings must parse as double, or construction throws.
            this._srcAudio = new MedisAudioPropertiesStruct()
            {
                Gain = Double.Parse(srcPropertiesModel.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = srcPropertiesModel.FadeIn,
                FadeOut = srcPropertiesModel.FadeOut
            };
            // The invariant culture means "0.5" reads as 0.5 whatever the system locale is.
            this._changeAudio = new MedisAudioPropertiesStruct()
            {
                Gain = Double.Parse(changePropertiesModel.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = changePropertiesModel.FadeIn,
                FadeOut = changePropertiesModel.FadeOut
            };
            this._afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            // The callback's Tag tells listeners whether the last applied gain was exactly zero,
            // which is treated as muted.
            RefreshProject();
            // With no callback, AfterExecuteCmd only refreshes the project.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.Audio,
                ClipContent = _stClipContent,
                Tag = _isCloseAudio
            });
        }

        public override void AfterCPPCmd(string msg)
        {
       }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            return ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut);
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            return ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut);
        }

        /// <summary>
        /// 单镜号音频编辑
        /// </summary>
        /// <param name="in_dGain"></param>
        /// <param name="in_iFadeIn"></param>
        /// <param name="in_iFadeOut"></param>
        /// <returns></returns>
        private CommandModel ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut)
        {
            CommandModel stCmd = new CommandModel();
            // The logic object is disposed right after it builds the command; only the returned
            // command is kept.
            using (MediaLogic logic = new MediaLogic())
            {
                stCmd = logic.ChangeAudioProperties(_stClipContent, in_dGain, in_iFadeIn, in_iFadeOut);
            }

            // Exact comparison with 0 is used, so only an exact zero counts as closed audio.
            if (in_dGain == 0d)
            {
                // Example: executing a change from gain 1.0 to 0 sets this flag, and undoing it
                // sends 1.0 and clears the flag.
                _isCloseAudio = true;
            }
            else
            {
                _isCloseAudio = false;
            }

            return stCmd;
        }
    }
}
