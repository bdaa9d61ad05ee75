/*
 * Wraps EffectAddCommand so that adding a filter to one clip runs as a command of its own. Execute
 * and UnExecute pass straight through to the inner command. AfterExecuteCmd refreshes the project,
 * lets the inner command finish, and then stores the clip's start seek time for SeekFrame.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体添加滤镜命令
    /// </summary>
    public class MedisEffectAddCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private MaterialModel _stMaterial;
        private EffectAddCommand _effectAddCommand;
        /// <summary>
        /// Stays 0 until the first AfterExecuteCmd, because it is only assigned there.
        /// </summary>
        private int _seekFrame; // 刷新时的帧数

        /// <summary>
        /// 选中的对象
        /// </summary>
        public SelneTro.Models.JsonModels.AddClipContent Selection
        {
            // Read from the inner command each time, so it reflects that command's selection
            // rather than a copy kept here.
            get { return _effectAddCommand.Selection; }
        }

        /// <summary>
        /// 选中的帧数
        /// </summary>
        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        public MedisEffectAddCommand(SelneTro.Models.JsonModels.AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            // The callback goes to the inner command for its own notifications; this class never
            // calls the callback directly.
            _effectAddCommand = new EffectAddCommand(stClipContent, stMaterial, afterExecCmd);
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //刷新项目 
            RefreshProject();
            _effectAddCommand.AfterExecuteCmd();
            // Recomputed after the inner command has finished, so it reflects the clip's state
            // after the filter change.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
        }

        /// <summary>
        /// CPP执行完命令后,调用此方法
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        #region 接口成员

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            return _effectAddCommand.Execute();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            return _effectAddCommand.UnExecute();
        }


        #endregion

    }
}
