/*
 * Restores a list of audio clips by wrapping each one in an AddAudioCommand. Each clip's begin
 * time is set from its blank length, and its end time is set to begin plus the in-to-out duration.
 * Execute runs the children in list order and UnExecute runs them in reverse. After each run,
 * AfterExecuteCmd rebuilds ProjectOpers from the children's ProjectOper values, in the order that
 * matches the direction that ran.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// 添加恢复音频片段
    /// <summary>
    ///添加恢复音频片段
    /// </summary>
    internal class RestoreAudioCommand : BaseCommand
    {
        private string _executeType;
        private Action<ProjectOperEntity> _afterExecCmd;

        private List<AddAudioCommand> _CommandList;
        /// <summary>
        /// Rebuilt by every AfterExecuteCmd, so callers should read ProjectOpers only after that
        /// call.
        /// </summary>
        private List<ProjectOperEntity> _projectOpers;
        public List<ProjectOperEntity> ProjectOpers => _projectOpers;

        /// 添加恢复音频片段
        /// <summary>
        ///添加恢复音频片段
        /// </summary>
        /// <param name="audioClipContentList">音频 cip 列表</param>
        public RestoreAudioCommand(IList<AudioClipContent> audioClipContentList, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            _afterExecCmd = afterExecCmd;
            // Set before InitData so that each child copies this batch flag.
            IsBatchUpdate = isBatchUpdate;
            InitData(audioClipContentList);
        }

        #region 指令执行

        /// 指令执行之后
        public override void AfterExecuteCmd()
        {
            // Cleared first so entries from an earlier run do not pile up.
            _projectOpers.Clear();
            if (_executeType == "Execute")
            {
                foreach (var addAudioCommand in _CommandList)
                {
                    addAudioCommand.AfterExecuteCmd();
                    _projectOpers.Add(addAudioCommand.ProjectOper);
                }
            }
            else
            {
                // Walks the list in reverse to match UnExecute's order.
                for (int i = _CommandList.Count - 1; i >= 0; i--)
                {
                    var addAudioCommand = _CommandList[i];
                    addAudioCommand.AfterExecuteCmd();
                    _projectOpers.Add(addAudioCommand.ProjectOper);
                }
            }
        }

        /// 指令操作Cpp之后
        public override void AfterCPPCmd(string msg)
        {
            // Messages are forwarded in list order whichever direction ran.
            foreach (var addAudioCommand in _CommandList)
            {
                addAudioCommand.AfterCPPCmd(msg);
            }
        }

        /// 执行
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmdModel = new CommandModel();
            foreach (var addAudioCommand in _CommandList)
            {
                cmdModel.Combine(addAudioCommand.Execute());
            }
            return cmdModel;
        }

        /// 反执行
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmdModel = new CommandModel();
            for (int i = _CommandList.Count - 1; i >= 0; i--)
            {
                var addAudioCommand = _CommandList[i];
                cmdModel.Combine(addAudioCommand.UnExecute());
            }
            return cmdModel;
        }
        #endregion 指令执行

        #region 指令包含的指令

        // 初始化数据
        private void InitData(IList<AudioClipContent> audioClipContentList)
        {
            _projectOpers = new List<ProjectOperEntity>();
            _CommandList = new List<AddAudioCommand>();
            // A null or empty list creates no children, and Execute and UnExecute then return
            // empty CommandModels.
            if (audioClipContentList != null && audioClipContentList.Any())
            {
                foreach (AudioClipContent audioClipContent in audioClipContentList)
                {
                    // Changes the caller's clip objects in place. Example: In "100", Out "400" and
                    // BlankLength "2000" give BeginTime 2000 and EndTime 2300. Any non-integer
                    // string throws FormatException.
                    var duration = int.Parse(audioClipContent.ClipData.Out) - int.Parse(audioClipContent.ClipData.In);

                    audioClipContent.ClipData.BeginTime = int.Parse(audioClipContent.ClipData.BlankLength);
                    audioClipContent.ClipData.EndTime = audioClipContent.ClipData.BeginTime + duration;

                    var audioCommand = new AddAudioCommand(audioClipContent, audioClipContent.Effects, _afterExecCmd)
                    {
                        IsBatchUpdate = IsBatchUpdate,
                    };
                    _CommandList.Add(audioCommand);
                }
            }
        }

        #endregion 指令包含的指令
    }
}
