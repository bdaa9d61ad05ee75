/*
 * Edits an image clip's color settings, which are brightness, saturation, contrast and a LUT, as
 * one undoable command. The constructor decides whether a LutEditCommand is needed. Execute
 * applies the destination colors, runs the LUT command if there is one, and appends a placeholder.
 * UnExecute does the same with the colors swapped. AfterExecuteCmd refreshes the project and then
 * updates the preview and the property panel; only calls after the first one seek to the clip's
 * start and reset the selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Image
{
    /// <summary>
    /// 修改图片剪辑调色
    /// </summary>
    public class ImageColorPropertiesEditCommand : EditBaseCommand<AddClipContent, ImageColorPropertiesModel>
    {
        #region Property

        /// <summary>
        /// Set in InitCommand only when the LUT label changes; otherwise it stays null, and all LUT
        /// steps are skipped.
        /// </summary>
        public LutEditCommand LutEditCommand { get; private set; }//Lut命令
        #endregion

        #region Constructor

        /// <summary>
        /// True until the first AfterExecuteCmd finishes; later calls are treated as undo or redo.
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// 修改图片剪辑属性
        /// </summary>
        /// <param name="currentFrameIndex">当前时间点</param>
        /// <param name="clipContent">图片</param>
        /// <param name="srcPropertiesModel">属性修改前</param>
        /// <param name="destPropertiesModel">属性修改后</param>
        /// <param name="afterExecCmd">回调</param>
        public ImageColorPropertiesEditCommand(int currentFrameIndex, AddClipContent clipContent,
            ImageColorPropertiesModel srcPropertiesModel, ImageColorPropertiesModel destPropertiesModel, 
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(currentFrameIndex, clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd)
        {
            //命令初始化
            InitCommand();
        }

        /// <summary>
        /// 命令初始化
        /// </summary>
        private void InitCommand()
        {
            // Compares the clip's current LUT3D value with the destination item's Label, while
            // LutEditCommand itself compares the Value fields.
            if(ClipContent.AttributeInfo.LUT3D != DestProperties.LutItem.Label)
            {
                LutEditCommand = new LutEditCommand(CurrentFrameIndex, ClipContent, SrcProperties.LutItem, DestProperties.LutItem, AfterExecCmd);
            }
        }
        #endregion

        #region Execute

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var commandModel = new CommandModel();
            // The color change is merged first, then the LUT result, then the placeholder.
            EditColorProperty(SrcProperties, DestProperties, commandModel);
            if(LutEditCommand!=null)
            {
                var lutCommandModel = LutEditCommand.Execute();
                commandModel.Combine(lutCommandModel);
            }
            commandModel.Combine(AppendPlaceholder());
            return commandModel;
        }
        
        /// <summary>
        /// 反执行命令
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var commandModel = new CommandModel();
            // Swapping the arguments applies the source brightness, saturation and contrast again.
            EditColorProperty(DestProperties, SrcProperties, commandModel);
            if (LutEditCommand != null)
            {
                var lutCommandModel = LutEditCommand.UnExecute();
                commandModel.Combine(lutCommandModel);
            }
            commandModel.Combine(AppendPlaceholder());
            return commandModel;
        }
        #endregion
        
        #region EditProperty

        /// <summary>
        /// 修改调色属性
        /// </summary>
        /// <param name="srcVideoColorProperties">修改前</param>
        /// <param name="destVideoColorProperties">修改后</param>
        /// <param name="commandModel"></param>
        private void EditColorProperty(ImageColorPropertiesModel srcVideoColorProperties,
            ImageColorPropertiesModel destVideoColorProperties, CommandModel commandModel)
        {
            // MediaLogic is called only when at least one of the three values differs; any
            // non-zero difference counts.
            if (Math.Abs(srcVideoColorProperties.Contrast - destVideoColorProperties.Contrast) > 0 ||
                Math.Abs(srcVideoColorProperties.Saturation - destVideoColorProperties.Saturation) > 0 ||
                Math.Abs(srcVideoColorProperties.Brightness - destVideoColorProperties.Brightness) > 0)
            {
                using (var mediaLogic = new MediaLogic())
                {
                    // Only the target values are passed, so the same call works for both
                    // directions.
                    var model = mediaLogic.ChangeColorEffect(ClipContent, destVideoColorProperties.Brightness,
                        destVideoColorProperties.Saturation, destVideoColorProperties.Contrast);
                    commandModel.Combine(model);
                }
            }
        }
        #endregion

        #region 命令回调逻辑

        /// <summary>
        /// 执行后续操作
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // The LUT command's follow-up runs right after the refresh; its own implementation is
            // empty.
            LutEditCommand?.AfterExecuteCmd();
            // The first call keeps the caller's frame and does no explicit seek; later calls jump
            // to the clip's begin time and reselect the clip.
            var seekTime = CurrentFrameIndex;
            if (!_firstExecute)
            {
                seekTime = ClipContent.BeginTime;
                PreviewSeek(seekTime,true);
                await SetSelection();
            }
            // The last argument is true only after the first call, matching the flag that the
            // property update below receives.
            await UpdatePreviewEdit(seekTime, ClipContent.ID, false, !_firstExecute);

            await UpdatePropertyEdit();

            // Cleared last, because both update steps above read the flag.
            _firstExecute = false;
        }

        /// <summary>
        /// Wraps this clip in a one-item list for the base UpdatePropertyEdit and passes true only
        /// after the first call.
        /// </summary>
        private async Task UpdatePropertyEdit()
        {
            var propertyEditList = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(ClipContent)
            };
            await UpdatePropertyEdit(propertyEditList, !_firstExecute);
        }

      
        public override void AfterCPPCmd(string msg)
        {
           
        }
        
        /// <summary>
        /// Makes this clip the only entry in Selections and raises a DeselectAll event that carries
        /// that list, through the callback if one was supplied.
        /// </summary>
        private async System.Threading.Tasks.Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.DeselectAll,
                EventData = Selections
            });
        }
        #endregion
    }
}
