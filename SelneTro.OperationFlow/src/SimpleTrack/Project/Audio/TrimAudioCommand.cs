/*
 * Trims an audio clip by moving its left and right edges by given amounts, and undoes the trim by
 * applying the negated amounts. Each call creates and disposes an AudioLogic and gathers its
 * command data into a fresh CommandModel.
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
	/// 裁剪音频
	/// </summary>
	class TrimAudioCommand : BaseCommand
	{
		#region 成员变量
		private AudioClipContent _audioClipContent;
		private int _leftChanged;
		private int _rightChanged;
		private Action<ProjectOperEntity> _afterExecCmd;
		private string _executeType;
		#endregion

		/// <summary>
		/// 构造函数
		/// </summary>
		public TrimAudioCommand(AudioClipContent audioClipContent,int leftChanged,int rightChanged, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
			this._leftChanged = leftChanged;
			this._rightChanged = rightChanged;
            this._afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// 命令执行之后的响应，可以在此处执行一些UI刷新以及消息派发
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // The same TrimAudioClip status with the same clip is reported after Execute and after
            // undo.
            this._afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TrimAudioClip,
                AudioClipContent = _audioClipContent
            });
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
			Trim(_leftChanged,_rightChanged, stCmd);
			return stCmd;
        }


		/// <summary>
		/// 撤销命令执行
		/// </summary>
		public override CommandModel UnExecute()
        {
			this._executeType = ProjectConst.CmdUnExecuteType;
			CommandModel stCmd = new CommandModel();
			// Example: an Execute with left 10 and right -180 is undone by trimming with -10 and
			// 180. The undo relies on TrimAudio reversing a trim when it is given the opposite
			// deltas.
			Trim(-_leftChanged, -_rightChanged, stCmd);
			return stCmd;
		}

		/// <summary>
		/// Shared by Execute and UnExecute; the direction is carried only by the sign of the
		/// deltas.
		/// </summary>
		private void Trim(int left, int right, CommandModel stCmd)
		{
			using (AudioLogic logic = new AudioLogic())
			{
				stCmd.Combine(logic.TrimAudio(this._audioClipContent, left, right));
			}
		}


	}
}
