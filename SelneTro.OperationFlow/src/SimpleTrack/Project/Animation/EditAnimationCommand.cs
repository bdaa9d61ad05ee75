/*
 * Undoable edit of an animation clip's transform properties between a before and an after
 * ResizeEditPropertiesModel. Execute asks AnimationLogic to go from the source values to the
 * destination values, UnExecute does the reverse, and each merges the result into a new
 * CommandModel. AfterExecuteCmd then refreshes the project and reports the edited clip through the
 * callback. After the first run it also seeks the preview to the clip's start and reselects the
 * clip. The constructor logs the operation and records it as a user operation.
 */
using SelneTro.LogFactory;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    /// <summary>
    ///编辑动画操作
    /// </summary>
    class EditAnimationCommand: BaseCommand
    {
        AddClipContent _clipContent = null;
        string _executeType;

        ResizeEditPropertiesModel _srcEditProperties;
        ResizeEditPropertiesModel _desEditProperties;

        Action<ProjectOperEntity> _afterExecCmd;

        SelectionEneity _selectionEneity;


        /// <summary>
        /// True until the first AfterExecuteCmd finishes. It separates the initial run from later
        /// undo and redo runs, whichever of Execute or UnExecute preceded them.
        /// </summary>
        bool _firstExecute = true;

        public EditAnimationCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties
            , ResizeEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;

            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;

            _afterExecCmd = afterExecCmd;

            // Reads _desEditProperties, so that must already be set whenever clipContent is
            // non-null.
            RecodeUserOper();

            _selectionEneity = new SelectionEneity();
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            int seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            ProjectOperEntity ineity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.EditClip,
                ClipContent = _clipContent,
                SeekTime = seekTime,
            };
            
            if (_firstExecute)
            {
                // Only the first run carries the destination properties as the entity's Tag.
                ineity.Tag = _desEditProperties;
            }

            _afterExecCmd?.Invoke(ineity);


            //重做时跳转到预览当前时间点
            if (!_firstExecute)
            {
                ProjectOperEntity seekEntity = new ProjectOperEntity()
                {
                    Status =ProjectOperStatus.PreviewProjectSeek,
                    SeekTime = _clipContent.BeginTime
                };
                _afterExecCmd?.Invoke(seekEntity);
            }

            //重做时，把item电表选中
            if (!_firstExecute)
            {
                SetSelection();
            }
            _firstExecute = false;
        }
        public override void AfterCPPCmd(string msg)
        {
          
        }
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmd = new CommandModel();
            EditProperty(_srcEditProperties, _desEditProperties, cmd);
            return cmd;
        }
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmd = new CommandModel();
            EditProperty(_desEditProperties, _srcEditProperties, cmd);
            return cmd;
        }

        /// <summary>
        /// Both directions go through the same AnimationLogic call with the arguments swapped, and
        /// the logic object is disposed after each call.
        /// </summary>
        private void EditProperty(ResizeEditPropertiesModel srcResizeModel, ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            using (AnimationLogic animationLogic = new AnimationLogic())
            {
                CommandModel cmd = animationLogic.EditProperty(_clipContent, srcResizeModel, destResizeModel);
                stCmd.Combine(cmd);
            }
        }


        private void RecodeUserOper()
        {
            // Does nothing when the clip is null; otherwise RawModel must be non-null.
            if(_clipContent !=null)
            {
                string fileAddr = _clipContent.RawModel.SourceFileAddress;
                string desc = $"Animation File:{fileAddr},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
                RecodeOperate(_clipContent.RawModel);
                _logger.Log(LogFactory.LogType.INFO, desc);
            }
        }
        private void RecodeOperate(MaterialModel material)
        {
            string fileAddr = material.SourceFileAddress;
            string desc = $"Animation File:{fileAddr},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
            _userOperate.GeneralOperate("property", desc);
        }



        /// <summary>
        /// The same SelectionEneity instance is cleared and refilled on each call, so a receiver
        /// that kept it from an earlier call sees the new contents. The clip goes into
        /// TextAnimationClips only.
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelectedItems,
                Selection = _selectionEneity,
            });
        }
    }
}
