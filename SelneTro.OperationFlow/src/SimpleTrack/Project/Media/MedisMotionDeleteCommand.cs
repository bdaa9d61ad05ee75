/*
 * Removes the motion effects from one main media clip by passing Execute, UnExecute and the
 * native-side callback to an inner MotionDeleteCommand that shares the clip and callback. After
 * execution this wrapper refreshes the project and runs the inner post-processing. Next it
 * computes a seek frame from the clip. Last it raises AddBlackMedia, RefreshTrack and Selection
 * through the callback, in that order, with the seek frame in the first two.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体动画特效清除命令
    /// </summary>
    internal class MedisMotionDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent; // 主媒体几点
        private Action<ProjectOperEntity> _afterExecCmd; // 命令执行后的回调
        private string _executeType;
        private MotionDeleteCommand _motionDeleteCommand;
        /// <summary>
        /// Stays 0 until AfterExecuteCmd runs; SeekFrame exposes it.
        /// </summary>
        private int _seekFrame;
        private SelectionEneity _selectionEneity;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stClipContent">主媒体结点</param>
        /// <param name="afterExecCmd">命令执行后的回调</param>
        public MedisMotionDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._afterExecCmd = afterExecCmd;

            // Built with the same clip and callback, so the inner command may report through the
            // same subscriber.
            _motionDeleteCommand = new MotionDeleteCommand(stClipContent, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 命令执行后的回调处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _motionDeleteCommand?.AfterExecuteCmd();
            // Computed after the inner post-processing and before the two notifications that carry
            // it.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);

            // The AddBlackMedia message includes the clip; the RefreshTrack message that follows
            // carries only the seek frame.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AddBlackMedia,
                ClipContent = _stClipContent,
                SeekTime = _seekFrame
            });

            //刷新轨道（鼠标抬起）
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RefreshTrack,
                SeekTime = _seekFrame
            });

            // Selection is sent last so it applies after the track refresh.
            SetSelection();
        }

        /// <summary>
        /// C++执行命令后的回调处理
        /// </summary>
        /// <param name="msg">c++发来的消息</param>
        public override void AfterCPPCmd(string msg)
        {
            _motionDeleteCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // Both directions call the inner command directly; the constructor always creates it.
            return _motionDeleteCommand.Execute();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            return _motionDeleteCommand.UnExecute();
        }

        private void SetSelection()
        {
            // Clearing before adding leaves exactly one clip in the selection on every pass.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.Selection,
                Selection = _selectionEneity
            });
        }
    }
}
