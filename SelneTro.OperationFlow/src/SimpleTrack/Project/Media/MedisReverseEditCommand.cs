/*
 * Switches reverse playback of a media clip through MediaLogic.SetClipReverse. Execute and
 * UnExecute both call the same SetReverse routine with the same clip and length. The material
 * length is computed once in the constructor, and that value is reused on every call. The
 * constructor also logs a "reverse" user operation, but only when the clip is not already
 * reversed. After execution the command refreshes the project, computes a seek time and raises
 * ResizeMedia, RefreshTrack and Selection through the callback.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体属性编辑， 媒体倒放操作
    /// </summary>
    internal class MedisReverseEditCommand : BaseCommand
    {
        private AddClipContent _stClipContent; // 主媒体几点
        private int _materialLength;  // 素材长度
        private Action<ProjectOperEntity> _afterExecCmd; // 命令执行后的回调
        private SelectionEneity _selectionEneity;
        private int _seekTime;

        public MedisReverseEditCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._afterExecCmd = afterExecCmd;
            // Computed once, before any reverse is applied, so every later call uses the length
            // from construction time.
            this._materialLength = GetSpeedPropertyLength();

            //记录用户操作
            if (!ClipHelper.GetIsReverse(_stClipContent.Resource))
            {
                // Written only when the clip's resource is not yet reversed; the ?. skips logging
                // when no user-operation recorder is set.
                _userOperate?.GeneralOperate("reverse", "Video Reverse:" + _stClipContent.RawModel.FileName, false);
            }
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 命令执行后的回调处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Worked out after the refresh so that both notifications below carry the same seek
            // time.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);

            // Unlike the effect commands, both this and the RefreshTrack message carry the clip.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.ResizeMedia,
                ClipContent = _stClipContent,
                SeekTime = _seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RefreshTrack,
                ClipContent = _stClipContent,
                SeekTime = _seekTime
            });

            //选择
            SetSelection();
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
            // Execute and UnExecute share this call; nothing here tracks which direction ran.
            return SetReverse();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            return SetReverse();
        }

        /// <summary>
        /// 根据属性，计算素材长度（媒体的全长，会影响速度与重放两种属性的滑块条显示的）
        /// </summary>
        /// <returns></returns>
        private int GetSpeedPropertyLength()
        {
            // Reads the clip as it stands when the constructor calls this.
            return ClipHelper.GetSpeedPropertyLength(_stClipContent, 0, false);
        }
        
        /// <summary>
        /// 设置倒放
        /// </summary>
        /// <returns></returns>
        private CommandModel SetReverse()
        {
            // A new MediaLogic is created for each call and disposed by the using block when the
            // call returns.
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.SetClipReverse(_stClipContent, _materialLength);
            }
        }

        // 选择
        private void SetSelection()
        {
            // Resets the selection so it holds only this clip before the Selection message is
            // sent.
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
