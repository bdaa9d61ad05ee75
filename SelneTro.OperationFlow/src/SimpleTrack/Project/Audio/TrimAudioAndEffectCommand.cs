/*
 * Groups the trim of an audio clip with the update of its fade and volume effects into one
 * undoable step. Both sub-commands are built in the constructor, so the effect command records the
 * clip's fades and volume before any trim runs. Execute and UnExecute each run the trim first and
 * the effect update second, then set SeekFrame from the clip's current times. Only the trim
 * command's follow-up calls are forwarded.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Audio
{
    /// <summary>
    /// 裁剪音频片段多命令的合并命令
    /// </summary>
    class TrimAudioAndEffectCommand : BaseCommand
    {
        #region 成员变量
        private AudioClipContent _audioClipContent;
        private int _leftChanged;
        private int _rightChanged;
        /// <summary>
        /// Passed on unchanged to the effect command's update call.
        /// </summary>
        private bool _isSplit;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;
        private TrimAudioCommand _trimAudioCommand;
        private TrimEffectCommand _trimAudioEffectCommand;

        private int _seekFrame;
        #endregion

        #region 外部需要属性
        /// <summary>
        /// 当前秒
        /// </summary>
        public int SeekFrame { get { return this._seekFrame; } }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrimAudioAndEffectCommand(AudioClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._leftChanged = leftChanged;
            this._rightChanged = rightChanged;
            this._isSplit = isSplit;
            this._afterExecCmd = afterExecCmd;

            InitCommand();
        }

        /// <summary>
        /// 命令执行之后的响应，可以在此处执行一些UI刷新以及消息派发
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // Only the trim command reports to the caller; the effect command's follow-up does
            // nothing.
            _trimAudioCommand?.AfterExecuteCmd();
        }

        /// <summary>
        /// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _trimAudioCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 命令执行
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = ProjectConst.CmdExecuteType;
            CommandModel stCmd = new CommandModel();

            if (_trimAudioCommand != null)
            {
                var context = this._trimAudioCommand.Execute();
                stCmd.Combine(context);
            }

            if (_trimAudioEffectCommand != null)
            {
                var context = this._trimAudioEffectCommand.Execute();
                stCmd.Combine(context);
            }
            // The times are read after the sub-commands have run. SeekFrame is the clip's begin
            // time when only the left edge moved and its end time whenever the right edge moved.
            // For example, a rightChanged of -180 from a split puts the seek at the trimmed clip's
            // end.
            _seekFrame = this._audioClipContent.ClipData.BeginTime;
            if (this._rightChanged != 0)
            {
                _seekFrame = this._audioClipContent.ClipData.EndTime;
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

            // Undo keeps the Execute order, trim first and effect restore second, rather than
            // reversing it.
            if (_trimAudioCommand != null)
            {
                var context = _trimAudioCommand.UnExecute();
                stCmd.Combine(context);
            }

            if (_trimAudioEffectCommand != null)
            {
                var context = _trimAudioEffectCommand.UnExecute();
                stCmd.Combine(context);
            }
            // The seek is recomputed from the restored clip times with the same rule as Execute.
            _seekFrame = this._audioClipContent.ClipData.BeginTime;
            if (this._rightChanged != 0)
            {
                _seekFrame = this._audioClipContent.ClipData.EndTime;
            }

            return stCmd;
        }

        #region 辅助方法
        /// <summary>
        /// 初始化输入参数
        /// </summary>
        private void InitCommand()
        {
            ///裁剪音频
            this._trimAudioCommand = new TrimAudioCommand(this._audioClipContent, _leftChanged, _rightChanged, this._afterExecCmd);

            ///裁剪音频的特效
            this._trimAudioEffectCommand = new TrimEffectCommand(this._audioClipContent,this._isSplit, _afterExecCmd);
        }
        #endregion

    }
}
