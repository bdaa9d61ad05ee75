/*
 * Applies horizontal flip, vertical flip and rotation to a media clip through
 * MediaLogic.ChangeFlipRotation, and undo puts back the old values. The constructor reads old and
 * new values from the two property models into two RotationStruct objects. Execute applies the new
 * values and UnExecute the old ones. The _firstExecute flag is true until AfterExecuteCmd has run
 * once, and it makes the first pass lighter: ResizeMedia gets seek time -1, RefreshTrack is
 * skipped and the selection goes out with UpdateSelectionEdit false. Later passes, after undo or
 * redo, send the real seek time, refresh the track and set UpdateSelectionEdit true.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    /// <summary>
    /// 媒体属性编辑， 媒体旋转操作
    /// </summary>
    internal class MedisRotationCommand : BaseCommand
    {
        private MedisRotationEditPropertiesModel _srcPropertiesModel;  // 媒体属性旧值
        private MedisRotationEditPropertiesModel _changePropertiesModel;  // 媒体属性修改值
        private AddClipContent _stClipContent; // 主媒体几点
        private Action<ProjectOperEntity> _afterExecCmd; // 命令执行后的回调
        /// <summary>
        /// Set to "Execute" or "UnExecute" by the last direction that ran.
        /// </summary>
        private string _executeType;
        private RotationStruct _srcRotation;
        private RotationStruct _changeRotation;
        /// <summary>
        /// True only until the end of the first AfterExecuteCmd; it controls the seek time, the
        /// track refresh and the selection flag.
        /// </summary>
        private bool _firstExecute = true;
        private SelectionEneity _selectionEneity;
        private int _seekTime;

        public MedisRotationCommand(AddClipContent stClipContent, MedisRotationEditPropertiesModel srcPropertiesModel, MedisRotationEditPropertiesModel changePropertiesModel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._stClipContent = stClipContent;
            this._srcPropertiesModel = srcPropertiesModel;
            this._changePropertiesModel = changePropertiesModel;
            this._afterExecCmd = afterExecCmd;

            // The flip and rotation values are copied out of the models here, so a null model
            // throws at construction.
            _srcRotation = new RotationStruct()
            {
                FlipH = _srcPropertiesModel.FlipH,
                FlipV = _srcPropertiesModel.FlipV,
                Rotation = _srcPropertiesModel.MediaRotation
            };

            _changeRotation = new RotationStruct()
            {
                FlipH = _changePropertiesModel.FlipH,
                FlipV = _changePropertiesModel.FlipV,
                Rotation = _changePropertiesModel.MediaRotation
            };

            this._selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// 命令执行后的回调处理
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Computed on every pass, even though the first pass sends -1 instead.
            _seekTime = Unitity.CalcBeginSeekTime(_stClipContent);

            // On the first pass the seek time is -1; afterwards it is the computed seek time.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.ResizeMedia,
                ClipContent = _stClipContent,
                SeekTime = _firstExecute ? -1 : _seekTime
            });
            
            // The track is refreshed only on passes after the first, that is, after undo or redo.
            if (!_firstExecute)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.RefreshTrack,
                    SeekTime = _seekTime
                });
            }
            
            // SetSelection reads _firstExecute, so it must run before the flag is cleared on the
            // next line.
            SetSelection();
            _firstExecute = false;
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
            _executeType = "Execute";
            // Applies the new flip and rotation values taken at construction.
            return ChangeRotation(_changeRotation.FlipH, _changeRotation.FlipV, _changeRotation.Rotation);
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            // Restores the flip and rotation values the clip had according to the source model.
            return ChangeRotation(_srcRotation.FlipH, _srcRotation.FlipV, _srcRotation.Rotation);
        }

        /// <summary>
        /// 改变旋转与镜像
        /// </summary>
        /// <param name="in_bFlipH"></param>
        /// <param name="in_bFlipV"></param>
        /// <param name="in_iRotation"></param>
        /// <returns></returns>
        private CommandModel ChangeRotation(bool in_bFlipH, bool in_bFlipV, int in_iRotation)
        {
            // This starting object is replaced by what ChangeFlipRotation returns; MediaLogic is
            // disposed when the using block ends.
            CommandModel result = new CommandModel();
            using (MediaLogic logic = new MediaLogic())
            {
                result = logic.ChangeFlipRotation(_stClipContent, in_bFlipH, in_bFlipV, in_iRotation);
            }

            return result;
        }

        // 选择
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);

            // Defaults to true and is turned off only on the first pass, so just the undo and redo
            // passes ask for the selection edit to update.
            _selectionEneity.UpdateSelectionEdit = true;
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false;
            }

            ProjectOperEntity operEntity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.Selection,
                Selection = _selectionEneity
            };

            // The selection is sent through the callback only when one was supplied.
            _afterExecCmd?.Invoke(operEntity);
        }
        
    }
}
