/*
 * Changes the gain, fade-in and fade-out of one audio clip, with undo. The constructor reduces the
 * source and destination property models to two value snapshots. Execute applies the destination
 * snapshot and UnExecute the source one, both through ChangeAudioProperties, which opens an
 * AudioLogic and merges its CommandModel into the caller's result. AfterExecuteCmd then sends the
 * same EditAudio notification whichever direction ran.
 */
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 编辑音频属性
    /// <summary>
    /// 编辑音频属性
    /// </summary>
    internal class EditAudioCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;
        private AudioEditPropertiesModel _srcEditProperties;
        private AudioEditPropertiesModel _desEditProperties;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        /// <summary>
        /// Value snapshots taken at construction: redo and undo reuse these numbers, so later
        /// changes to the property models do not alter them.
        /// </summary>
        private AudioPropertiesStruct _srcAudio;
        private AudioPropertiesStruct _changeAudio;

        /// 编辑音频属性
        /// <summary>
        /// 编辑音频属性
        /// </summary>
        /// <param name="audioClipContent">音频 cip 内容</param>
        /// <param name="srcEditProperties">原音频属性</param>
        /// <param name="desEditProperties">目标音频属性</param>
        public EditAudioCommand(AudioClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties,
            AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            // The gain strings are parsed once here; a non-numeric VolumeGain throws in the
            // constructor, before anything changes.
            _srcAudio = new AudioPropertiesStruct { Gain = double.Parse(_srcEditProperties.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = this._srcEditProperties.FadeIn, FadeOut = _srcEditProperties.FadeOut };
            // Invariant culture means a dot is the decimal point on any system, so "0.8" gives
            // 0.8.
            _changeAudio = new AudioPropertiesStruct { Gain = double.Parse(_desEditProperties.VolumeGain, System.Globalization.CultureInfo.InvariantCulture),
                FadeIn = this._desEditProperties.FadeIn, FadeOut = _desEditProperties.FadeOut };
        }


        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            // Sent unchanged after both execute and undo; the entity carries only the clip, with
            // no seek time or selection.
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.EditAudio,
                AudioClipContent = _audioClipContent
            });
        }

        /// 指令操作Cpp之后
        public override void AfterCPPCmd(string msg)
        {
        }

        /// 执行
        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            // Execute and undo share one path and differ only in which snapshot of gain and fades
            // they pass.
            ChangeAudioProperties(_changeAudio.Gain, _changeAudio.FadeIn, _changeAudio.FadeOut, stCmd);
            return stCmd;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            ChangeAudioProperties(_srcAudio.Gain, _srcAudio.FadeIn, _srcAudio.FadeOut, stCmd);
            return stCmd;
        }

        #endregion 指令执行

        #region 指令包含的指令

        // 修改音频属性
        private void ChangeAudioProperties(double in_dGain, int in_iFadeIn, int in_iFadeOut, CommandModel stCmd)
        {
            // A new AudioLogic is opened and disposed on every apply, so nothing is held between
            // execute and undo.
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The logic's result is merged into the shared model rather than returned, so the
                // caller gets one combined CommandModel.
                CommandModel cmdResult = audioLogic.ChangeAudioProperties(_audioClipContent, in_dGain, in_iFadeIn, in_iFadeOut);
                stCmd.Combine(cmdResult);
            }
        }

        #endregion 指令包含的指令
    }
}
