/*
 * Removes the effects from one main media clip by passing Execute, UnExecute and the native-side
 * callback to an inner EffectDeleteCommand built from the same clip and callback. Because that
 * callback is shared, subscribers may also get whatever the inner command reports. After execution
 * this wrapper refreshes the project and computes a seek frame from the clip. It then runs the
 * inner post-processing and raises AddBlackMedia, RefreshTrack and Selection notifications, in
 * that order.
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
    /// 媒体特效清除命令
    /// </summary>
    internal class MedisEffectDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent; // 主媒体几点
        private Action<ProjectOperEntity> _afterExecCmd; // 命令执行后的回调
        private string _executeType;
        private EffectDeleteCommand _effectDeleteCommand;
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// Stays 0 until AfterExecuteCmd computes it, so SeekFrame only means something after the
        /// first post-execution pass.
        /// </summary>
        private int _seekFrame;

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stClipContent">主媒体结点</param>
        /// <param name="afterExecCmd">命令执行后的回调</param>
        public MedisEffectDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;

            // The inner command gets the same clip and callback, so both commands act on and
            // report about the same node.
            _effectDeleteCommand = new EffectDeleteCommand(stClipContent, afterExecCmd);
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 命令执行后的回调处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Computed after RefreshProject and before any notification, because the AddBlackMedia
            // and RefreshTrack messages below both carry this value.
            _seekFrame = Unitity.CalcBeginSeekTime(_stClipContent);
            _effectDeleteCommand?.AfterExecuteCmd();

            // The AddBlackMedia message carries the clip together with the seek frame.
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

            // Selection is raised last, after the track refresh, so the refreshed track is what
            // gets the clip selected.
            SetSelection();
        }

        /// <summary>
        /// C++执行命令后的回调处理
        /// </summary>
        /// <param name="msg">c++发来的消息</param>
        public override void AfterCPPCmd(string msg)
        {
            _effectDeleteCommand?.AfterCPPCmd(msg);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // Execute and UnExecute call the inner command directly; it always exists because the
            // constructor creates it.
            return _effectDeleteCommand.Execute();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            return _effectDeleteCommand.UnExecute();
        }

        private void SetSelection()
        {
            // Clearing first makes the selection hold only this clip, even when AfterExecuteCmd
            // runs again after an undo and redo.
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
