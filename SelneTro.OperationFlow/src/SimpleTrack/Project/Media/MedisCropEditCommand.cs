/*
 * Switches one clip's crop between two states as an undoable command. The constructor copies the
 * ratio mode, the four edge values and the max-crop info from the before and after CropEditModel
 * into two CropStruct snapshots. Execute sends the after snapshot and UnExecute sends the before
 * one, both through the shared ChangeCrop helper into MediaLogic.ChangeCrop. After either one,
 * AfterExecuteCmd refreshes the project, sends the property and player refreshes with the clip's
 * start seek time, and selects the clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 裁剪编辑命令
    /// </summary>
    class MedisCropEditCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _clipContent;
        /// <summary>
        /// Both edit models are kept, but Execute and UnExecute read only the two snapshots.
        /// </summary>
        private CropEditModel _srcEditProperties;
        private CropEditModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private CropStruct _srcRotation;
        private CropStruct _changeRotation;
        private SelectionEneity _selectionEneity;  // 选中的对象
        private int _seekTime; //跳转时间
        public MedisCropEditCommand(SelneTro.Models.JsonModels.AddClipContent clipContent, CropEditModel srcEditProperties,
            CropEditModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;
            // Field values are copied at construction, so later changes to the caller's edit
            // models do not alter what undo or redo apply.
            _srcRotation = new CropStruct()
            {
                RatioMode = _srcEditProperties.RatioMode,
                Left = _srcEditProperties.Left,
                Top = _srcEditProperties.Top,
                Right = _srcEditProperties.Right,
                Bottom = _srcEditProperties.Bottom,
                CropMaxInfo = _srcEditProperties.CropMaxInfo
            };
            _changeRotation = new CropStruct()
            {
                RatioMode = _desEditProperties.RatioMode,
                Left = _desEditProperties.Left,
                Top = _desEditProperties.Top,
                Right = _desEditProperties.Right,
                Bottom = _desEditProperties.Bottom,
                CropMaxInfo = _desEditProperties.CropMaxInfo
            };
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //刷新项目 
            RefreshProject();
            // Recomputed on each run from the clip's current state, so undo and redo each seek to
            // the clip's start as it then stands.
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
            // Execute and UnExecute differ only in which snapshot they pass, so redo after undo
            // reapplies exactly the same values.
            ChangeCrop(_changeRotation.RatioMode, _changeRotation.Left, _changeRotation.Top, _changeRotation.Right, _changeRotation.Bottom, _changeRotation.CropMaxInfo, stCmd);
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            //混合指令
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            ChangeCrop(_srcRotation.RatioMode, _srcRotation.Left, _srcRotation.Top, _srcRotation.Right, _srcRotation.Bottom, _srcRotation.CropMaxInfo, stCmd);
            return stCmd;
        }

        /// <summary>
        /// Crop values travel as the strings taken from the edit model; the helper does no parsing
        /// and appends MediaLogic's message to the caller's CommandModel.
        /// </summary>
        private void ChangeCrop(string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo, SelneTro.Communication.CommandModel stCmd)
        {
            //修改裁剪
            using (MediaLogic logic = new MediaLogic())
            {
                SelneTro.Communication.CommandModel tempStCmd = logic.ChangeCrop(_clipContent, ratioMode, left, top, right, bottom, cropMaxInfo);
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
