/*
 * Deletes one audio clip together with its effects, and undo adds both back. After each run it
 * sends two callbacks: DeleteAudio, whose Tag is true only after an undo, then DeleteAudioExec
 * after Execute or DeleteAudioNotExec otherwise.
 */
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 删除音频片段
    /// <summary>
    /// 删除音频片段
    /// </summary>
    internal class DeleteAudioCommand : BaseCommand
    {
        private AudioClipContent _audioClipContent;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        /// <summary>
        /// Taken from the clip's BeginTime when the command is constructed, before any Execute, and
        /// not changed afterwards by this class.
        /// </summary>
        private int _seekFrame;
        public int SeekFrame => _seekFrame;

        /// 删除音频片段
        /// <summary>
        /// 删除音频片段
        /// </summary>
        /// <param name="audioClipContent">删除的音频内容</param>
        public DeleteAudioCommand(AudioClipContent audioClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _afterExecCmd = afterExecCmd;

            _seekFrame = _audioClipContent.ClipData.BeginTime;
        }

        /// <inheritdoc />

        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            // A null clip sends no notifications at all.
            if (_audioClipContent == null)
            {
                return;
            }
            var projectOperEntities = new ProjectOperEntity
            {
                Status = ProjectOperStatus.DeleteAudio,
                AudioClipContent = _audioClipContent,
                Tag = _executeType == "UnExecute" ? true : false
            };
            _afterExecCmd?.Invoke(projectOperEntities);

            // The status defaults to NotExec, which covers both UnExecute and a command that has
            // never run.
            var projectOperEntity = new ProjectOperEntity
            {
                Status = ProjectOperStatus.DeleteAudioNotExec,
                AudioClipContent = _audioClipContent
            };
            if (_executeType == "Execute")
            {
                projectOperEntity.Status = ProjectOperStatus.DeleteAudioExec;
            }
            _afterExecCmd?.Invoke(projectOperEntity);
        }

        /// 指令操作Cpp之后
        public override void AfterCPPCmd(string msg)
        {
        }

        /// 执行
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            return stCmd;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            Add(stCmd);
            return stCmd;
        }

        #endregion 指令执行

        #region 指令包含的指令

        // 添加
        private void Add(CommandModel stCmd)
        {
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The clip is added before its effects, and the effects come from the clip's own
                // Effects list.
                stCmd.Combine(audioLogic.AddAudio(_audioClipContent));
                stCmd.Combine(audioLogic.AddAudioEffects(_audioClipContent, _audioClipContent.Effects));
            }
        }

        // 删除
        private void Delete(CommandModel stCmd)
        {
            // A null clip returns the CommandModel empty.
            if (_audioClipContent == null)
            {
                return;
            }
            using (AudioLogic audioLogic = new AudioLogic())
            {
                // The clip is deleted before its effects, the reverse of the order used in Add.
                stCmd.Combine(audioLogic.DeleteAudio(_audioClipContent));
                stCmd.Combine(audioLogic.DeleteAudioEffects(_audioClipContent));
            }
        }

        #endregion 指令包含的指令
    }
}
