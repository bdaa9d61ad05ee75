/*
 * Removes the crop from one clip as an undoable command. The constructor saves the clip's crop
 * filter entry before anything is deleted. Execute gets the delete message from
 * MediaLogic.DeleteCrop, and UnExecute passes the saved entry back to MediaLogic.ChangeCrop to
 * restore it. After either one, AfterExecuteCmd refreshes the project, sends the property and
 * player refreshes with the clip's start seek time, and selects the clip again.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 裁剪删除命令
    /// </summary>
    class MedisCropDeleteCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Captured at construction, so undo restores the crop as it was then; List.Find leaves it
        /// null when the clip has no crop entry, and null is then what undo passes on.
        /// </summary>
        private AddFilterContent _stFilterCrop = null;
        private SelectionEneity _selectionEneity;  // 选中的对象
        private int _seekTime; //跳转时间
        public MedisCropDeleteCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _afterExecCmd = afterExecCmd;
            // Entries are matched by comparing FilterType with the name string of FilterType.Crop.
            _stFilterCrop = _clipContent.EffectIds.Find((SelneTro.Models.JsonModels.AddFilterContent t) => t.FilterType == SelneTro.Models.JsonModels.FilterType.Crop.ToString());
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //刷新项目 
            RefreshProject();
            // The same seek time feeds both notifications below, so the property panel and the
            // player jump to the same point.
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefEditingProperty, ClipContent = _clipContent, SeekTime = _seekTime });
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefreshPlayer, SeekTime = _seekTime });
            // 刷新选中
            SetSelection();
        }

        /// <summary>
        /// CPP执行完命令后,调用此方法
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        #region 接口成员

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            //混合指令
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            // The helper appends its message to the passed CommandModel instead of returning a new
            // one.
            DeleteCrop(stCmd);
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            //混合指令
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            // Restore goes through ChangeCrop with the saved filter entry, not through a separate
            // add call.
            RecoveryCrop(stCmd);
            return stCmd;
        }
        /// <summary>
        /// 恢复裁剪
        /// </summary>
        /// <param name="stCmd"></param>
        private void RecoveryCrop(SelneTro.Communication.CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                SelneTro.Communication.CommandModel tempStCmd = logic.ChangeCrop(_clipContent, _stFilterCrop);
                stCmd.Combine(tempStCmd);
            }
        }
        /// <summary>
        /// 删除裁剪
        /// </summary>
        /// <param name="stCmd"></param>
        private void DeleteCrop(SelneTro.Communication.CommandModel stCmd)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                SelneTro.Communication.CommandModel tempStCmd = logic.DeleteCrop(_clipContent);
                stCmd.Combine(tempStCmd);
            }
        }
        private void SetSelection()
        {
            // The selection is reset to just this clip, and UpdateSelectionEdit is not set here.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.SettingSelection, Selection = _selectionEneity });
        }
        #endregion

    }
}
