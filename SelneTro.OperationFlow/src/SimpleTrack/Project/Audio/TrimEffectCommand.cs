/*
 * Recomputes the fade and volume effects of an audio clip after its length has changed, and
 * restores the earlier values on undo. The fade in, fade out and volume are read from the clip's
 * effects once, in the constructor, so the command must be built before the trim it goes with
 * runs. Execute asks AudioLogic to update the effects for the clip's current state, passing
 * whether the update is part of a split. UnExecute writes the three saved values back.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// <summary>
    /// 裁剪音频特效命令
    /// </summary>
    class TrimEffectCommand : BaseCommand
    {
        #region 成员变量
        private AudioClipContent _audioClipContent;
        private int _fadeIn;
        private int _fadeOut;
        private double _volumn;
        private bool _isSplit;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrimEffectCommand(AudioClipContent audioClipContent, bool isSplit,Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._isSplit = isSplit;
            this._afterExecCmd = afterExecCmd;

            // Builds the snapshot immediately, while the clip still has its untrimmed effects.
            InitCommand();
        }
		
        /// <summary>
        /// 命令执行之后的响应，可以在此处执行一些UI刷新以及消息派发
        /// </summary>
        public override void AfterExecuteCmd()
        {
            
        }

        /// <summary>
        /// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            
        }

        /// <summary>
        /// 命令执行
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = ProjectConst.CmdExecuteType;
            CommandModel stCmd = new CommandModel();

            using (AudioLogic logic = new AudioLogic())
            {
                stCmd.Combine(logic.UpdateAudioEffects(this._audioClipContent,this._isSplit));
            }
            return stCmd;
        }

        /// <summary>
        /// 撤销命令执行
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = ProjectConst.CmdUnExecuteType;
            CommandModel stCmd = new CommandModel();

            using (AudioLogic logic = new AudioLogic())
            {
                // Undo writes back the values captured at construction, not values read when
                // Execute ran, so undo after any number of redos still returns to the pre-trim
                // effects.
                stCmd.Combine(logic.UpdateAudioEffects(this._audioClipContent, this._fadeIn,this._fadeOut,this._volumn));
            }
            return stCmd;
        }

        #region 辅助方法
        /// <summary>
        /// 初始化输入参数
        /// </summary>
        private void InitCommand()
        {
            //获取特效
            GetFaseInOut();
        }

        /// <summary>
        /// 获取特效
        /// </summary>
        private void GetFaseInOut()
        {
            using (AudioLogic logic = new AudioLogic())
            {
                // The three out parameters are filled from the clip's Effects collection as it
                // stands when the command is created.
                logic.GetAudioEffect(this._audioClipContent.Effects, out _fadeIn, out _fadeOut, out _volumn);
            }
        }
        #endregion

    }
}
