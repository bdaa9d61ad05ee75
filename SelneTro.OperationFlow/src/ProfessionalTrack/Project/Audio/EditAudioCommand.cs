/*
 * Changes an audio clip's volume gain, fade-in and fade-out, and reverts them on undo. The
 * constructor turns both the source and the destination edit models into AudioPropertiesStruct
 * values. Execute sends the destination values to AudioLogic.ChangeAudioProperties and UnExecute
 * sends the source values. No event is raised afterwards.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    ///     编辑音频命令：音量、淡入淡出
    /// </summary>
    internal class EditAudioCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;

        /// <summary>
        ///     变化值
        /// </summary>
        private AudioPropertiesStruct _changeAudio;

        /// <summary>
        ///     最终值
        /// </summary>
        private AudioEditPropertiesModel _desEditProperties;

        /// <summary>
        ///     执行类型
        /// </summary>
        private string _executeType;

        /// <summary>
        ///     初始值
        /// </summary>
        private AudioPropertiesStruct _srcAudio;

        /// <summary>
        ///     初始值
        /// </summary>
        private AudioEditPropertiesModel _srcEditProperties;

        public EditAudioCommand(AddClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties,
            AudioEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(
            afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            // VolumeGain is a string parsed with the invariant culture, so "0.5" reads as one half
            // whatever the UI locale; a value that is not a number throws FormatException while
            // the command is being built.
            _srcAudio = new AudioPropertiesStruct
            {
                Gain = double.Parse(_srcEditProperties.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = _srcEditProperties.FadeIn,
                FadeOut = _srcEditProperties.FadeOut
            };
            _changeAudio = new AudioPropertiesStruct
            {
                Gain = double.Parse(_desEditProperties.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = _desEditProperties.FadeIn,
                FadeOut = _desEditProperties.FadeOut
            };
        }


        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            var stCmd = new CommandModel();
            // E.g. source gain "1" with fades 0/0 and destination "0.5" with fades 300/300:
            // Execute sends 0.5, 300, 300 and UnExecute sends 1, 0, 0.
            ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut, stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            var stCmd = new CommandModel();
            ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut, stCmd);
            return stCmd;
        }

        private void ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut, CommandModel stCmd)
        {
            // A new AudioLogic is used per call, and its CommandModel is merged into the caller's.
            using (var audioLogic = new AudioLogic())
            {
                var commandModel =
                    audioLogic.ChangeAudioProperties(_audioClipContent, in_dGain, in_iFadeIn, in_iFadeOut);
                stCmd.Combine(commandModel);
            }
        }
    }
}
