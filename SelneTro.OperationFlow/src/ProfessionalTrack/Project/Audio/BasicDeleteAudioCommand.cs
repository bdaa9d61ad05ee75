/*
 * Removes one audio clip from the timeline through AudioLogic on Execute and puts the same clip
 * back on UnExecute, with no user prompt. Each direction records its kind in
 * CurrentCmdExecuteType. AfterExecuteCmd later reads that value to tell the material panel whether
 * the raw material counts as added again and to raise either a DeleteAudio or an AddAudio event.
 * So AfterExecuteCmd must follow an Execute or UnExecute call.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 删除音频命令:无交互删除音频
    /// 主要用于新建、粘贴音频替换与来自切换功能当中
    /// </summary>
    internal class BasicDeleteAudioCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;
        /// <summary>
        /// The clip's begin time is copied when the command is built, so it still holds the clip's
        /// position after the clip has been deleted.
        /// </summary>
        private int _seekFrame;
        public int SeekFrame => _seekFrame;

        public BasicDeleteAudioCommand(AddClipContent audioClipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _seekFrame = _audioClipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            // Both events below invoke the Task-returning callback without awaiting it, so the
            // second event is raised without waiting for the first handler's task to finish.
            if (_audioClipContent == null) return;

            // 将素材重新在素材区显示
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.FreshMaterialPanel,
                EventData = new MaterialSelectCounterEntity
                {
                    MaterialModel = _audioClipContent.RawModel,
                    IsAdd = CurrentCmdExecuteType == CmdExecuteType.UnExecute
                }
            });
            // 通知底层
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute ? ProfessionalTrackEventType.DeleteAudio : ProfessionalTrackEventType.AddAudio,
                EventData = _audioClipContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            // Each call gets a fresh CommandModel that collects the deletion model; Delete leaves
            // it empty when there is no clip.
            Delete(stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            Add(stCmd);
            return stCmd;
        }

        private void Add(CommandModel stCmd)
        {
            // A new AudioLogic is created and disposed for each call, so no instance is held
            // between Execute and UnExecute.
            using (var audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.AddAudio(_audioClipContent));
            }
        }

        private void Delete(CommandModel stCmd)
        {
            if (_audioClipContent == null) return;

            using (var audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.DeleteAudio(_audioClipContent));
            }
        }
    }
}
