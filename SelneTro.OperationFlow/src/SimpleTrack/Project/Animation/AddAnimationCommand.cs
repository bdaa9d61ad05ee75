/*
 * Puts an animation clip on a track as an undoable command and removes it again on undo. Each
 * constructor fills the same fields from a different source: a raw material with a time and a
 * track, an existing clip used as a template with a new time, or a finished clip to restore.
 * Execute either creates a new clip through AnimationLogic or re-adds the clip it holds, and keeps
 * the resulting clip. UnExecute deletes that clip. AfterExecuteCmd must run after either call,
 * because it reads the type they record to report an add or a delete.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    class AddAnimationCommand : BaseCommand
	{
		#region 私有变量
		/// <summary>
		/// 媒体素材的数据信息
		/// </summary>
		private MaterialModel _stMaterial;

		/// <summary>
		/// 摄放在那条轨道，轨道为0的话，则是自动处理，如果图片最上层，视频轨道，文字装饰层，则是自动放到第二层
		/// </summary>
		private int _trackLevel;

        /// <summary>
        /// 摄放的开始时间
        /// </summary>
        private int _startTime;

        /// <summary>
        /// 推放的持续时间
        /// </summary>
        private int _duration;

        /// <summary>
        /// 事件回调
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

		
        /// <summary>
        /// 记录当前操作类型
        /// </summary>
        private string _executeType;

        /// <summary>
        /// 需要回复的片段
        /// </summary>
        private AddClipContent _clipContent;

		/// <summary>
		/// 记录源片段数据
		/// </summary>
		private AddClipContent _sourceClipContent;

		/// <summary>
		///  定位帧数
		/// </summary>
		private int _seekFrame;
		#endregion

		/// <summary>
		/// 定位时间
		/// </summary>
		public int SeekFrame { get { return this._seekFrame; } }

		/// <summary>
		/// 将素材放进轨道上
		/// </summary>
		public AddClipContent Selection;

		/// <summary>
		/// 命令回退需要的数据信息
		/// </summary>
		private ProjectOperEntity _projectOper;

		/// <summary>
		/// 命令回退需要的数据信息
		/// </summary>
		public ProjectOperEntity ProjectOper { get { return this._projectOper; } }

		/// <summary>
		///  构造函数
		/// </summary>
		/// <param name="materialModel"></param>
		/// <param name="startTime"></param>
		/// <param name="duration"></param>
		/// <param name="trackLevel"></param>
		/// <param name="afterExecCmd"></param>
		public AddAnimationCommand(MaterialModel materialModel, int startTime, int duration, int trackLevel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            // Material path: both clip fields stay null, so the first Execute builds a fresh clip
            // from the material.
            this._stMaterial = materialModel;
            this._startTime = startTime;
            this._duration = duration;
            this._trackLevel = trackLevel;
            this._afterExecCmd = afterExecCmd;
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="clipContent"></param>
		/// <param name="startTime"></param>
		/// <param name="duration"></param>
		/// <param name="afterExecCmd"></param>
		public AddAnimationCommand(AddClipContent clipContent, int startTime, int duration, Action<ProjectOperEntity> afterExecCmd = null)
		{				
			// Template path: this clip is only a source for the material and the track level,
			// while the timing comes from the arguments. _clipContent stays null, so the first
			// Execute creates a new clip.
			this._sourceClipContent = clipContent;				
			this._stMaterial = _sourceClipContent.RawModel;
			this._startTime = startTime;
			this._duration = duration;
			this._trackLevel = _sourceClipContent.GetTrackLevel();
			this._afterExecCmd = afterExecCmd;			
		}

		/// <summary>
		/// 构造函数，添加素材片段
		/// </summary>
		/// <param name="clipContent">要添加的片段数据信息</param>
		/// <param name="afterExecCmd">添加之后的回调</param>
		public AddAnimationCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            // Restore path: the clip itself becomes _clipContent, so every Execute re-adds this
            // exact clip instead of creating one.
            this._clipContent = clipContent;
            this._stMaterial = this._clipContent.RawModel;
            this._startTime = clipContent.BeginTime;
            this._duration = clipContent.Duration;
            this._trackLevel = _clipContent.GetTrackLevel();
            this._afterExecCmd = afterExecCmd;
        }

		/// <summary>
		/// ------------------执行后步骤
		/// </summary>
		public override void AfterExecuteCmd()
		{
			// The same held clip is reported after Execute and after undo; only the status changes
			// to deleted on undo.
			this._projectOper = new ProjectOperEntity()
			{
				Status = ProjectOperStatus.ClipAdd,
				ClipContent = this._clipContent,
			};
			if (this._executeType == ProjectConst.CmdUnExecuteType)
			{
				this._projectOper.Status = ProjectOperStatus.ClipDeleted;
			}

			// In batch mode the callback is skipped, but _projectOper is still built and exposed
			// through ProjectOper.
			if (!IsBatchUpdate)
				this._afterExecCmd?.Invoke(_projectOper);
		}

		/// <summary>
		/// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
		/// </summary>
		public override void AfterCPPCmd(string msg)
		{
			
		}

		/// <summary>
		/// ------------------执行，调用C++命令
		/// </summary>
		public override CommandModel Execute()
		{
			this._executeType = ProjectConst.CmdExecuteType;
			CommandModel stCmd = new CommandModel();
						
			// The first Execute of a material or template command goes through Add, which stores
			// the created clip. A redo after undo finds _clipContent set and restores that same
			// clip through Recovery, so the clip keeps its identity across undo and redo.
			if (_clipContent == null)
			{
				Add(stCmd);
			}
			else
			{
				Recovery(stCmd);
			}

			// _clipContent is set by this point, either by Add or by the constructor, and the seek
			// goes to the clip's begin time.
			this._seekFrame = _clipContent.BeginTime;

			this.Selection = this._clipContent;
			return stCmd;
		}

		/// <summary>
		/// 系统撤销，调用C++命令
		/// </summary>
		public override CommandModel UnExecute()
		{
			this._executeType = ProjectConst.CmdUnExecuteType;
			CommandModel stCmd = new CommandModel();

			// Deletes whichever clip was last added or restored, and clears Selection because the
			// clip has left the track.
			Delete(stCmd);
			Selection = null;
			return stCmd;
		}

		/// <summary>
		/// 添加素材片段命令
		/// </summary>
		/// <param name="stCmd"></param>
		private void Add(CommandModel stCmd)
		{
			using (AnimationLogic logic = new AnimationLogic())
			{
				// Both branches pass the same time, duration and track. They differ only in
				// whether a bare material or a template clip reaches the logic, and both keep the
				// returned clip and merge its command data.
				if (_sourceClipContent == null)
				{
					var res = logic.AddClipByMaterial(this._stMaterial, _startTime, _duration, this._trackLevel);
					this._clipContent = res.Item1;
					stCmd.Combine(res.Item2);
				}
				else
				{
					var res = logic.AddClipByMaterial(_sourceClipContent, _startTime, _duration, this._trackLevel);
					this._clipContent = res.Item1;
					stCmd.Combine(res.Item2);
				}
			}
		}

		/// <summary>
		/// 将素材恢复到轨道上
		/// </summary>
		/// <param name="stCmd"></param>
		private void Recovery(CommandModel stCmd)
		{
			using (AnimationLogic logic = new AnimationLogic())
			{
				// Re-adds the held clip as it is, so its own stored begin time and track apply,
				// not the constructor arguments.
				var res = logic.AddClip(this._clipContent);
				stCmd.Combine(res);
			}
		}

		/// <summary>
		/// 将素材片段从轨道上删除
		/// </summary>
		/// <param name="stCmd"></param>
		private void Delete(CommandModel stCmd)
		{
			using (AnimationLogic logic = new AnimationLogic())
			{
				var res = logic.DeleteClip(this._clipContent);
				stCmd.Combine(res);
			}
		}       
	}
}
