/*
 * Changes the project's aspect ratio as an undoable command. The command switches the C# project
 * model through AspectRatioLogic and delegates the C++ side to an inner
 * TransitionAspectRatioCommand, whose command data it returns. The old ratio is read once, at
 * construction, so undo restores the ratio that was current when the command was built.
 */
using System;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using SelneTro.Communication;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;

namespace SelneTro.OperationFlow.SimpleTrack.Project.AspectRatio
{
    class AspectRatioCommand : BaseCommand
    {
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
        /// 记录当前操作类型：执行=Execute，取消=UnExecute
        /// </summary>
        private string _executeType;

        /// <summary>
        /// 设置过渡命令
        /// </summary>
        private TransitionAspectRatioCommand _transitionAspect;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aspectRatio">将要设置的比例</param>
        /// <param name="afterExecCmd"></param>
        public AspectRatioCommand(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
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
            // The inner command is built first, but both objects read the current ratio in their
            // constructors before anything changes, so they hold the same old value.
            this._transitionAspect = new TransitionAspectRatioCommand(_NewAspectRatio, _afterExecCmd);
            this._LogicAspectRatio = new AspectRatioLogic();
            // If the ratio changes between building and running the command, undo still returns to
            // this snapshot.
            this._OldAspectRatio = this._LogicAspectRatio.CurrentAspectRatio();
        }

        /// <summary>
        /// C++执行一条命令之后的响应，例如获取和解析命令的返回数据，如在本方法调用后更新工程信息
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
             
        }

        /// <summary>
        ///  刷新项目数据+执行后步骤
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // After the refresh, the callback reports the ratio now in effect: the new ratio after
            // Execute, the old one after UnExecute.
            this.RefreshProject();

            ProjectOperEntity entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AspectRatioChanged
            };

            if (this._executeType == ProjectConst.CmdExecuteType)
            {
                entity.AspectRatio = this._NewAspectRatio;
            }
            else
            {
                entity.AspectRatio = this._OldAspectRatio;
            }
            this._afterExecCmd?.Invoke(entity);
        }

        /// <summary>
        /// ------------------执行， C++命令
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = ProjectConst.CmdExecuteType;

            //C#设置项目的比例
            this.UpdateProjectAspectRatio(this._NewAspectRatio);

            // The C# model is switched before the C++ command data is built and returned.
            return _transitionAspect.Execute();
        }

        /// <summary>
        /// ------------------撤销执行， C++命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = ProjectConst.CmdUnExecuteType;

            //C#设置项目的比例
            this.UpdateProjectAspectRatio(this._OldAspectRatio);

            // Undo mirrors Execute, with the old ratio applied on both the C# and the C++ side.
            return _transitionAspect.UnExecute();
        }

        /// <summary>
        /// C#设置项目的比例
        /// </summary>
        /// <param name="destAspectRatio"></param>
        private void UpdateProjectAspectRatio(AspectRatioModel destAspectRatio)
        {
            this._LogicAspectRatio.SetAspectRatio(destAspectRatio);
        }

        
    }
}
