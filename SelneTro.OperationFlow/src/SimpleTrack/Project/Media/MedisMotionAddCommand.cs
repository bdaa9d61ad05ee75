/*
 * Adds a motion effect material to a main media clip by passing Execute and UnExecute to an inner
 * MotionAddCommand built with the same clip, material and callback. After execution it refreshes
 * the project, runs the inner post-processing, then records a seek frame from the clip. Unlike the
 * delete commands it raises no notifications of its own and leaves the native-side callback empty.
 * Selection reads straight through to the inner command.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体上运动画特效
    /// </summary>
    public class MedisMotionAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent; // 主媒体几点
        private MaterialModel _stMaterial; // 特效素材
        private Action<ProjectOperEntity> _afterExecCmd; // 命令执行后的回调
        private string _executeType;
        private MotionAddCommand _motionAddCommand;
        private int _seekFrame;


        /// <summary>
        /// 获取选择项
        /// </summary>
        public AddClipContent Selection
        {
            // Returns whatever the inner command holds at the moment of the call, not a copy kept
            // by this wrapper.
            get { return _motionAddCommand.Selection; }
        }

        public int SeekFrame
        {
            // Reads 0 until AfterExecuteCmd has run.
            get { return _seekFrame; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stClipContent">主媒体结点</param>
        /// <param name="stMaterial">特效素材</param>
        /// <param name="afterExecCmd">命令执行后的回调</param>
        public MedisMotionAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._stMaterial = stMaterial;
            this._afterExecCmd = afterExecCmd;

            _motionAddCommand = new MotionAddCommand(stClipContent, stMaterial, afterExecCmd);
        }

        /// <summary>
        /// 命令执行后的回调处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _motionAddCommand.AfterExecuteCmd();
            // Here the seek frame is computed after the inner post-processing has finished.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
        }

        /// <summary>
        /// C++执行命令后的回调处理
        /// </summary>
        /// <param name="msg">c++发来的消息</param>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            return _motionAddCommand.Execute();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            return _motionAddCommand.UnExecute();
        }
    }
}
