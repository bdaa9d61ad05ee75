/*
 * Applies one set of brightness, saturation, contrast, filter, motion and LUT changes to every
 * clip returned by MediaLogic.FindAllMediaClip, as one undoable command. The constructor builds
 * one MedisBscEffectCommand per clip. Each child takes that clip's current values as its source
 * and the shared changed values as its target, and is flagged as apply-all. Execute and UnExecute
 * merge the children's messages into one CommandModel. AfterExecuteCmd and AfterCPPCmd forward to
 * each child, and then this command alone sends the refresh and selection notices for the clip the
 * edit was started from.
 */
using SelneTro.Bll.Services;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 调节媒体滤镜命令 应用到全部媒体
    /// </summary>
    class MedisBscEffectApplyAllCommand : BaseCommand
    {
        /// <summary>
        /// The clip the edit was started from; it supplies only the seek time and the selection
        /// after execution, not the child commands.
        /// </summary>
        private SelneTro.Models.JsonModels.AddClipContent _stClipContent;  // 目标媒体
        private MedisBasicEditPropertiesModel _srcPropertiesModel; //当前clip原始特效参数
        /// <summary>
        /// Target values shared by every child command, so every clip is moved to the same values.
        /// </summary>
        private MedisBasicEditPropertiesModel _changePropertiesModel;  //当前clip修改后的特效参数
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// One child per clip found at construction, so clips added later are not covered; Execute,
        /// UnExecute and both after-hooks walk it in the same order.
        /// </summary>
        private List<MedisBscEffectCommand> _lstMedisBscEffectCommand;
        private SelectionEneity _selectionEneity;  // 选中的对象
        private int _seekTime; //跳转时间
        /// <summary>
        /// Cleared by SetSelection during the first AfterExecuteCmd, so only the first run skips
        /// the property-panel refresh.
        /// </summary>
        private bool _firstExecute = true; // 是否第一次执行

        public MedisBscEffectApplyAllCommand(SelneTro.Models.JsonModels.AddClipContent stClipContent,
            MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel;
            _changePropertiesModel = changePropertiesModel;
            _afterExecCmd = afterExecCmd;
            // Must run after _changePropertiesModel and _afterExecCmd are set, because each child
            // copies both when it is built.
            InitEffectCommand();
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //刷新项目 
            RefreshProject();
            // The children were built with applyAll true, so their own AfterExecuteCmd skips the
            // selection and player notices; those are sent once below for the start clip.
            foreach (MedisBscEffectCommand item in _lstMedisBscEffectCommand)
            {
                item.AfterExecuteCmd();
            }
            // The seek time comes from the start clip, so the player jumps there however many
            // clips changed.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            // 刷新跳转时间
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefEditingPropertyApplyAll, ClipContent = _stClipContent, SeekTime = _seekTime });

            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefreshPlayer, SeekTime = _seekTime });
            // 刷新选中
            SetSelection();
        }

        /// <summary>
        /// CPP执行完命令后,调用此方法
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            //CPP操作
            foreach (MedisBscEffectCommand item in _lstMedisBscEffectCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }

        #region 接口成员

        /// <summary>
        /// 执行命令
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            //混合指令
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            foreach (MedisBscEffectCommand item in _lstMedisBscEffectCommand)
            {
                // 合并消息
                SelneTro.Communication.CommandModel tmpCmd = item.Execute();
                // Combine gathers every child's messages so the batch goes out as one command;
                // with no clips the result is an empty CommandModel.
                stCmd.Combine(tmpCmd);
            }
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            foreach (MedisBscEffectCommand item in _lstMedisBscEffectCommand)
            {
                // 合并消息
                SelneTro.Communication.CommandModel tmpCmd = item.UnExecute();
                stCmd.Combine(tmpCmd);
            }
            return stCmd;
        }

        // 初始化命令
        private void InitEffectCommand()
        {
            _lstMedisBscEffectCommand = new List<MedisBscEffectCommand>();
            List<SelneTro.Models.JsonModels.AddClipContent> lstClip = new List<AddClipContent>();
            using (var logic = new MediaLogic())
            {
                // The clip list is read once, and the using block disposes the logic object right
                // after.
                lstClip = logic.FindAllMediaClip();
            }

            foreach (var item in lstClip)
            {
                // Source values come from each clip's own AttributeInfo, so undo returns every
                // clip to what it had, not to the start clip's values.
                var srcPropertiesModel = new MedisBasicEditPropertiesModel()
                {
                    Brightness = item.AttributeInfo.Brightness,
                    Saturation = item.AttributeInfo.Saturation,
                    Contrast = item.AttributeInfo.Contrast,
                    LUTItem = GetLU3D(item)
                };
                // The trailing true marks the child as apply-all, which stops it from sending its
                // own selection and player notices.
                _lstMedisBscEffectCommand.Add(new MedisBscEffectCommand(item, srcPropertiesModel, _changePropertiesModel, _afterExecCmd, true));
            }
        }

        // 获取应用全部时候的LUT
        private LabelledValue<string> GetLU3D(AddClipContent stClip)
        {
            string lutColor;
            //加载滤镜中文色值
            lutColor = stClip.AttributeInfo.GetLUTByName();
            // The cache lookup only runs when GetLUTByName gave no readable label; the stored
            // LUT3D key is then mapped through the CubeLUTFilesService cache.
            if (string.IsNullOrWhiteSpace(lutColor) && lutColor != "None")
            {
                Dictionary<string, string> lutDic = CubeLUTFilesService.GetCache();
                // The dictionary indexer throws KeyNotFoundException if the LUT3D key is not in
                // the cache.
                lutColor = lutDic[stClip.AttributeInfo.LUT3D];//根据英文色值获取中文色值
            }
            //加载LUT3D
            return new LabelledValue<string>(stClip.AttributeInfo.LUT3D, lutColor); 
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            // 第一次时属性面板已经刷新，不需要在刷新，需要刷新是为了防止因为剪辑被修改导致选中状态不刷新
            if (_firstExecute)
            {
                // On the first run the panel already shows the new values, so only later undo or
                // redo runs ask it to refresh; the flag is cleared here, not in AfterExecuteCmd.
                _selectionEneity.UpdateSelectionEdit = false;
                _firstExecute = false;
            }
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.SettingSelection, Selection = _selectionEneity });
        }
        #endregion

    }
}
