/*
 * Sends an aspect ratio change to the C++ side through TransitionLogic and leaves the C# project
 * model alone, which AspectRatioCommand updates around it. The ratio in effect before the change
 * is captured when the object is built. Execute and UnExecute each produce the command data for
 * the new ratio or the old ratio, and both follow-up hooks are empty.
 */
using System;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;

namespace SelneTro.OperationFlow.SimpleTrack.Project.AspectRatio
{
    class TransitionAspectRatioCommand : BaseCommand
    {
        /// <summary>
        /// 记录当前操作类型：执行=Execute，取消=UnExecute
        /// </summary>
        private String _executeType;

        /// <summary>
        /// 事件回调
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;


        /// <summary>
        /// 设置后的比例
        /// </summary>
        private AspectRatioModel _NewAspectRatio;

        /// <summary>
        /// 初始化的比例
        /// </summary>
        private AspectRatioModel _OldAspectRatio;

        /// <summary>
        /// 操作类
        /// </summary>
        private AspectRatioLogic _LogicAspectRatio;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aspectRatio">将要设置的比例</param>
        /// <param name="afterExecCmd"></param>
        public TransitionAspectRatioCommand(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
        {
            this._NewAspectRatio = aspectRatio;
            this._afterExecCmd = afterExecCmd;
            this.Init();
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        private void Init()
        {
            this._LogicAspectRatio = new AspectRatioLogic();
            // The snapshot is taken once, so undo targets this value however many times the
            // command is redone.
            this._OldAspectRatio = this._LogicAspectRatio.CurrentAspectRatio();
        }

        /// <summary>
        /// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
           
        }

        /// <summary>
        ///  命令执行之后的响应，可以在此处执行一些UI刷新以及消息派发
        /// </summary>
        public override void AfterExecuteCmd()
        {
            
        }

        /// <summary>
        /// ------------------执行， C++命令
        /// </summary>
        public override CommandModel Execute()
        {
            // Execute can be repeated for redo; each call builds fresh command data for the same
            // target ratio.
            return this.SetAspectRatio(_NewAspectRatio);
        }

        /// <summary>
        /// ------------------撤销执行， C++命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            // Undo makes the same call with the ratio read at construction.
            return this.SetAspectRatio(_OldAspectRatio);
        }

        /// <summary>
        /// C++设置项目比例命令
        /// </summary>
        /// <param name="aspectRatio">比例数据</param>
        /// <returns></returns>
        private CommandModel SetAspectRatio(AspectRatioModel aspectRatio)
        {
            // A new TransitionLogic is created and disposed on each call, and the CommandModel it
            // returns goes straight back to the caller.
            using (TransitionLogic logic = new TransitionLogic())
            {
                return logic.SetAspectRatio(aspectRatio);
            }
        }
    }
}
