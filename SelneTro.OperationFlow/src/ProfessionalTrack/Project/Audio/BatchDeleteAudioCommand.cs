/*
 * Deletes a list of audio clips as one undoable step by wrapping each clip in its own
 * BasicDeleteAudioCommand, built once in the constructor. Execute, UnExecute and AfterExecuteCmd
 * each walk the wrapped commands in list order. Each child records its own direction, so
 * AfterExecuteCmd must follow Execute or UnExecute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 批量删除音频命令:无交互删除音频
    /// 主要用于新建、粘贴音频替换与来自切换功能当中
    /// </summary>
    public class BatchDeleteAudioCommand : BaseCommand
    {
        private List<AddClipContent> _lstClipContents;
        private List<BasicDeleteAudioCommand> _lstDeleteCommands;

        public BatchDeleteAudioCommand(List<AddClipContent> lstClipContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _lstClipContents = lstClipContents;
            // A null list makes InitCommand's foreach throw; an empty list gives a command whose
            // Execute and UnExecute return a CommandModel with nothing combined into it.
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            foreach (var item in _lstDeleteCommands)
            {
                item.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override CommandModel Execute()
        {
            var stCmd = new CommandModel();
            foreach (var item in _lstDeleteCommands)
            {
                stCmd.Combine(item.Execute());
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            var stCmd = new CommandModel();
            // Undo restores the clips in the same order they were deleted, not in reverse.
            foreach (var item in _lstDeleteCommands)
            {
                stCmd.Combine(item.UnExecute());
            }
            return stCmd;
        }

        private void InitCommand()
        {
            _lstDeleteCommands = new List<BasicDeleteAudioCommand>();
            foreach (var item in _lstClipContents)
            {
                _lstDeleteCommands.Add(new BasicDeleteAudioCommand(item, AfterExecCmd));
            }
        }
    }
}
