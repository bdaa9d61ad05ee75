/*
 * Re-adds a set of audio clips from their saved content, with one BasicAddAudioCommand per clip.
 * The constructor rebuilds each clip's timeline range from its string fields and passes the
 * batch-update flag on. Execute runs the adds in list order and UnExecute runs them in reverse.
 * AfterExecuteCmd follows the direction just run and collects each child's ProjectOper into
 * ProjectOpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    internal class RestoreAudioCommand : BaseCommand
    {
        private List<BasicAddAudioCommand> _CommandList;

        /// <summary>
        /// This list is rebuilt on every AfterExecuteCmd call, so it only holds the events of the
        /// latest direction.
        /// </summary>
        private List<ProfessionalTrackEventEntity> _projectOpers;
        public List<ProfessionalTrackEventEntity> ProjectOpers => _projectOpers;

        public RestoreAudioCommand(IList<AddClipContent> audioClipContentList, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isBatchUpdate = false) 
            : base(afterExecCmd)
        {
            IsBatchUpdate = isBatchUpdate;
            InitData(audioClipContentList);
        }

        /// <summary>
        /// 撤销恢复重做命令清理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // 注意撤销和重做时间顺序需要反转（先撤销的时间要最先重做，先重做的时间要最先撤销）
            _projectOpers.Clear();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                foreach (var the in _CommandList)
                {
                    the.AfterExecuteCmd();
                    _projectOpers.Add(the.ProjectOper);
                }
            }
            else
            {
                // After an undo, the children are notified from last to first, matching the order
                // in which UnExecute ran them.
                for (int i = _CommandList.Count - 1; i >= 0; i--)
                {
                    var command = _CommandList[i];
                    command.AfterExecuteCmd();
                    _projectOpers.Add(command.ProjectOper);
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            foreach (var item in _CommandList)
            {
                stCmd.Combine(item.Execute());
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            for (int i = _CommandList.Count - 1; i >= 0; i--)
            {
                var item = _CommandList[i];
                stCmd.Combine(item.UnExecute());
            }
            return stCmd;
        }

        private void InitData(IList<AddClipContent> audioClipContentList)
        {
            _projectOpers = new List<ProfessionalTrackEventEntity>();
            _CommandList = new List<BasicAddAudioCommand>();
            // A null or empty list leaves no child commands, so Execute and UnExecute just return
            // a CommandModel with nothing combined into it.
            if (audioClipContentList != null && audioClipContentList.Any())
            {
                foreach (var item in audioClipContentList)
                {
                    // The range comes from strings: In "100", Out "400" and BlankLength "50" give
                    // length 300, BeginTime 50 and EndTime 350; a non-numeric field throws
                    // FormatException.
                    var tempLength = int.Parse(item.Out) - int.Parse(item.In);
                    // This writes into the caller's content objects themselves.
                    item.BeginTime = int.Parse(item.BlankLength);
                    item.EndTime = item.BeginTime + tempLength;
                    var command = new BasicAddAudioCommand(item, item.EffectIds, AfterExecCmd);
                    // Set after construction so every child carries this command's batch-update
                    // flag.
                    command.IsBatchUpdate = IsBatchUpdate;
                    _CommandList.Add(command);
                }
            }
        }
    }
}
