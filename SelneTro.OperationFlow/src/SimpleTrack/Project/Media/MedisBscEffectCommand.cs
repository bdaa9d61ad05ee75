/*
 * Changes one clip's brightness, saturation and contrast, and adds, replaces or removes its
 * filter, motion and LUT3D, as a single undoable command. The constructor snapshots the source and
 * target values into two EffectStruct records. It then decides once which sub-commands are needed
 * and leaves the rest null. Execute sends the adjustment values first and then the messages of the
 * sub-commands that exist, merged into one CommandModel. UnExecute restores the source adjustment
 * and calls each sub-command's UnExecute in the same order. AfterExecuteCmd and AfterCPPCmd
 * forward to the sub-commands, and the UI is notified only when the command is not part of an
 * apply-all batch.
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
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 调节媒体滤镜命令
    /// </summary>
    class MedisBscEffectCommand : BaseCommand
    {
        private SelneTro.Models.JsonModels.AddClipContent _stClipContent;  // 目标媒体
        /// <summary>
        /// State before the edit: the adjustment values come from the caller, and the filter and
        /// motion materials come from the clip itself.
        /// </summary>
        private EffectStruct _srcEffect;
        /// <summary>
        /// State after the edit; a null material means None, which leads to a removal if the clip
        /// had one.
        /// </summary>
        private EffectStruct _changeEffect;
        private EffectAddCommand _effectAddCommand;  //滤镜添加
        private EffectDeleteCommand _effectDeleteCommand;  // 滤镜删除

        private MotionAddCommand _motionAddCommand;  // 动画添加
        private MotionDeleteCommand _motionDeleteCommand;  // 动画删除

        private LUT3DCommand _LUT3DCommand;  // LUT3D

        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private SelectionEneity _selectionEneity;  // 选中的对象
        /// <summary>
        /// Set by the apply-all command; when true, AfterExecuteCmd skips the selection, property
        /// and player notices so that the batch can send them once.
        /// </summary>
        private bool _applyAll = false; // 应用全部
        private int _seekTime; //跳转时间
        /// <summary>
        /// True until the first AfterExecuteCmd ends; it decides the seek time sent, the selection
        /// refresh flag and whether the player is refreshed.
        /// </summary>
        private bool _firstExecute = true; // 是否第一次执行


        public MedisBscEffectCommand(SelneTro.Models.JsonModels.AddClipContent stClipContent,
            MedisBasicEditPropertiesModel srcPropertiesModel,
            MedisBasicEditPropertiesModel changePropertiesModel,
            Action<ProjectOperEntity> afterExecCmd = null, bool applyAll = false)
        {
            _stClipContent = stClipContent;
            _srcEffect = new EffectStruct()
            {
                Brightness = srcPropertiesModel.Brightness,
                Saturation = srcPropertiesModel.Saturation,
                Contrast = srcPropertiesModel.Contrast,
                EffectMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Filter)?.RawModel,
                MotionMaterial = _stClipContent.EffectIds.FirstOrDefault(effect => effect.RawModel._Type == MaterialType.Motion)?.RawModel
            };
            _changeEffect = new EffectStruct()
            {
                Brightness = changePropertiesModel.Brightness,
                Saturation = changePropertiesModel.Saturation,
                Contrast = changePropertiesModel.Contrast,
                EffectMaterial = changePropertiesModel.EffectMaterialModel,
                MotionMaterial = changePropertiesModel.MotionMaterialModel
            };
            _afterExecCmd = afterExecCmd;
            // Logs the edit with the clip's file name through the base class's _userOperate, when
            // that is set.
            RecodeOperate(_stClipContent?.RawModel);
            // Needs _srcEffect, _changeEffect and _afterExecCmd already set, because the
            // sub-commands are chosen from the snapshots and receive the callback.
            InitEffectCommand(srcPropertiesModel, changePropertiesModel);
            _selectionEneity = new SelectionEneity();
            _applyAll = applyAll;
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Video Property:" + material.FileName);
        }

        /// <summary>
        /// 执行完命令后,调用此方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Sub-commands are followed in the fixed order filter add, filter delete, motion add,
            // motion delete, LUT3D; at most one of each add/delete pair exists.
            if (_effectAddCommand != null)
            {
                _effectAddCommand.AfterExecuteCmd();
            }
            if (_effectDeleteCommand != null)
            {
                _effectDeleteCommand.AfterExecuteCmd();
            }
            if (_motionAddCommand != null)
            {
                _motionAddCommand.AfterExecuteCmd();
            }
            if (_motionDeleteCommand != null)
            {
                _motionDeleteCommand.AfterExecuteCmd();
            }
            if (_LUT3DCommand != null)
            {
                _LUT3DCommand.AfterExecuteCmd();
            }
            // Example: after the first Execute, the property refresh carries SeekTime -1 and no
            // player refresh is sent; after a later undo, both carry this computed value.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);
            // 这里的执行顺序暂时固定
            if (!_applyAll)
            {
                // 刷新跳转时间
                if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefEditingPropertyNoSelect, ClipContent = _stClipContent, SeekTime = _firstExecute ? -1 : _seekTime });
                // 刷新选中
                SetSelection();
            }

            // 刷新面板
            if (!_applyAll && !_firstExecute)
            {
                // Reached only on undo or redo runs outside an apply-all batch, because the first
                // run has just been shown on screen.
                if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.RefreshPlayer, SeekTime = _seekTime });
            }
            // Cleared last, so SetSelection above still sees the first-run state.
            _firstExecute = false;
        }

        /// <summary>
        /// CPP执行完命令后,调用此方法
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            //效果添加到cpp
            if (_effectAddCommand != null)
            {
                _effectAddCommand.AfterCPPCmd(msg);
            }
            if (_effectDeleteCommand != null)
            {
                _effectDeleteCommand.AfterCPPCmd(msg);
            }
            if (_motionAddCommand != null)
            {
                _motionAddCommand.AfterCPPCmd(msg);
            }
            if (_motionDeleteCommand != null)
            {
                _motionDeleteCommand.AfterCPPCmd(msg);
            }
            if (_LUT3DCommand != null)
            {
                _LUT3DCommand.AfterCPPCmd(msg);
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
            // 合并消息
            SelneTro.Communication.CommandModel tmpCmd = ChangeEffect();
            // ChangeEffect returns an empty CommandModel when the three adjustment values are
            // unchanged, so combining it adds nothing.
            stCmd.Combine(tmpCmd);

            if (_effectAddCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _effectAddCommand.Execute();
                stCmd.Combine(effectCmd);
            }
            if (_effectDeleteCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _effectDeleteCommand.Execute();
                stCmd.Combine(effectCmd);
            }
            if (_motionAddCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _motionAddCommand.Execute();
                stCmd.Combine(effectCmd);
            }
            if (_motionDeleteCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _motionDeleteCommand.Execute();
                stCmd.Combine(effectCmd);
            }
            //LUT3D
            if (_LUT3DCommand != null)
            {
                SelneTro.Communication.CommandModel lut3DCmd = _LUT3DCommand.Execute();
                stCmd.Combine(lut3DCmd);
            }
            return stCmd;
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            //混合指令
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            // 合并消息
            SelneTro.Communication.CommandModel tmpCmd = RecoveryEffect();
            // Restoring walks the sub-commands in the same order as Execute, not in reverse.
            stCmd.Combine(tmpCmd);
            if (_effectAddCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _effectAddCommand.UnExecute();
                stCmd.Combine(effectCmd);
            }
            if (_effectDeleteCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _effectDeleteCommand.UnExecute();
                stCmd.Combine(effectCmd);
            }
            if (_motionAddCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _motionAddCommand.UnExecute();
                stCmd.Combine(effectCmd);
            }
            if (_motionDeleteCommand != null)
            {
                SelneTro.Communication.CommandModel effectCmd = _motionDeleteCommand.UnExecute();
                stCmd.Combine(effectCmd);
            }
            //LUT3D
            if (_LUT3DCommand != null)
            {
                SelneTro.Communication.CommandModel lut3DCmd = _LUT3DCommand.UnExecute();
                stCmd.Combine(lut3DCmd);
            }
            return stCmd;
        }

        // 初始化命令
        private void InitEffectCommand(MedisBasicEditPropertiesModel srcPropertiesModel, MedisBasicEditPropertiesModel changePropertiesModel)
        {
            // 如果滤镜是None的话则不处理滤镜
            if (_changeEffect.EffectMaterial != null)
            {
                // A target filter always leads to an add, whether or not the clip had one.
                // Example: source A and target B adds B; source A and target null deletes; both
                // null creates neither command.
                _effectAddCommand = new EffectAddCommand(_stClipContent, _changeEffect.EffectMaterial, _afterExecCmd);
            }
            else if (_srcEffect.EffectMaterial != null)
            {
                _effectDeleteCommand = new EffectDeleteCommand(_stClipContent, _afterExecCmd);
            }
            // 如果动画是None的话则不处理动画
            if (_changeEffect.MotionMaterial != null)
            {
                _motionAddCommand = new MotionAddCommand(_stClipContent, _changeEffect.MotionMaterial, _afterExecCmd);
            }
            else if (_srcEffect.MotionMaterial != null)
            {
                // Motion follows the same add, delete or nothing choice as the filter.
                _motionDeleteCommand = new MotionDeleteCommand(_stClipContent, _afterExecCmd);
            }

            //LUT3D
            //如果LUT3d与原来的值相同，则不需要做任何处理，对于撤销或者重做就等于操作此命令时将颜色值改变为了原来的颜色值
            if (_stClipContent.AttributeInfo.LUT3D != changePropertiesModel.LUTItem.Label)
            {
                // The clip's current LUT3D is compared with the target item's Label, and
                // LUT3DCommand receives both full property models rather than the snapshots.
                _LUT3DCommand = new LUT3DCommand(_stClipContent, srcPropertiesModel, changePropertiesModel);
            }
        }

        // 修改滤镜调整程度
        private SelneTro.Communication.CommandModel ChangeEffect()
        {
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            // Fires only when brightness, saturation or contrast differs. Example: source (0, 0,
            // 0) and target (10, 0, 0) send (10, 0, 0) here and (0, 0, 0) on undo; equal values
            // send nothing.
            if (_changeEffect.Brightness != _srcEffect.Brightness || _changeEffect.Saturation != _srcEffect.Saturation || _changeEffect.Contrast != _srcEffect.Contrast)
            {
                using (var logic = new MediaLogic())
                {
                    // All three values are sent together, even when only one of them changed.
                    var tempStCmd = logic.ChangeEffect(_stClipContent, _changeEffect.Brightness, _changeEffect.Saturation, _changeEffect.Contrast);
                    stCmd.Combine(tempStCmd);
                }
            }
            return stCmd;
        }

        // 恢复滤镜调整程度
        private SelneTro.Communication.CommandModel RecoveryEffect()
        {
            SelneTro.Communication.CommandModel stCmd = new SelneTro.Communication.CommandModel();
            // Uses the same test as ChangeEffect, so undo emits a message exactly when execute
            // did.
            if (_changeEffect.Brightness != _srcEffect.Brightness || _changeEffect.Saturation != _srcEffect.Saturation || _changeEffect.Contrast != _srcEffect.Contrast)
            {
                using (var logic = new MediaLogic())
                {
                    var tempStCmd = logic.ChangeEffect(_stClipContent, _srcEffect.Brightness, _srcEffect.Saturation, _srcEffect.Contrast);
                    stCmd.Combine(tempStCmd);
                }
            }
            return stCmd;
        }
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _selectionEneity.UpdateSelectionEdit = true;
            // 第一次时属性面板已经刷新，不需要在刷新，需要刷新是为了防止因为剪辑被修改导致选中状态不刷新
            if (_firstExecute)
            {
                // Unlike the apply-all version, this does not clear _firstExecute; AfterExecuteCmd
                // does that after this call.
                _selectionEneity.UpdateSelectionEdit = false;
            }
            if (_afterExecCmd != null) _afterExecCmd(new ProjectOperEntity() { Status = ProjectOperStatus.SettingSelection, Selection = _selectionEneity });
        }
        #endregion
    }
}
