/*
 * Changes a clip's crop (ratio mode, four edges and maximum crop info) as an undoable command. The
 * constructor reads the before and after values from two CropEditModel objects. Execute applies
 * the after values and UnExecute the before values, both through ChangeCrop, which calls
 * MediaLogic.ChangeCrop and merges its result into the returned CommandModel. AfterExecuteCmd then
 * refreshes the project and updates the preview and the property panel, handling the first run
 * after the initial Execute differently from later undo and redo runs.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 视频剪切命令
    /// </summary>
    internal class MedisCropEditCommand : BaseCommand
    {
        /// <summary>
        /// 剪切效果的视频
        /// </summary>
        private AddClipContent _clipContent = null;
        /// <summary>
        /// 源编辑属性
        /// </summary>
        private CropEditModel _srcEditProperties = null;

        /// <summary>
        /// 目标编辑属性
        /// </summary>
        private CropEditModel _desEditProperties = null;

        /// <summary>
        /// 源属性
        /// </summary>
        private CropStruct _srcRotation;

        /// <summary>
        /// 改变后属性
        /// </summary>
        private CropStruct _changeRotation;

        /// <summary>
        /// 当前帧索引
        /// </summary>
        private int _currentFrameIndex = 0;
        /// <summary>
        /// 是否是第一次执行
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// Both edit models are read here, so neither may be null. The values are read once, so
        /// later changes to the models' properties do not affect undo or redo.
        /// </summary>
        public MedisCropEditCommand(AddClipContent clipContent, CropEditModel srcEditProperties, CropEditModel desEditProperties, int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _currentFrameIndex = currentFrameIndex;

            _srcRotation = new CropStruct
            {
                RatioMode = _srcEditProperties.RatioMode,
                Left = _srcEditProperties.Left,
                Top = _srcEditProperties.Top,
                Right = _srcEditProperties.Right,
                Bottom = _srcEditProperties.Bottom,
                CropMaxInfo = _srcEditProperties.CropMaxInfo
            };

            _changeRotation = new CropStruct
            {
                RatioMode = _desEditProperties.RatioMode,
                Left = _desEditProperties.Left,
                Top = _desEditProperties.Top,
                Right = _desEditProperties.Right,
                Bottom = _desEditProperties.Bottom,
                CropMaxInfo = _desEditProperties.CropMaxInfo
            };
        }

        #region AfterExecuteCmd

        /// <summary>
        /// 执行命令后
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            // Because the method is async void, callers get no task to wait on, so the preview and
            // property updates may still be running when they continue.
            RefreshProject();

            var seekTime = _clipContent.BeginTime;
            // On the first run the preview uses _currentFrameIndex, and no seek or selection is
            // sent. On undo or redo the preview seeks to the clip's begin time and the clip is
            // selected again.
            if (!_firstExecute)
            {
                PreviewSeek(seekTime);
                await SetSelection();
            }
            else
            {
                seekTime = _currentFrameIndex;
            }

            //更新预览
            await UpdatePreviewEdit(seekTime, _clipContent.ID, false, true);

            //更新属性窗口
            await UpdatePropertyEdit();

            // Cleared last so the property update above still sees the first-run value.
            _firstExecute = false;
        }
        /// <summary>
        /// 更新属性窗口
        /// </summary>
        /// <returns></returns>
        private async Task UpdatePropertyEdit()
        {
            var propertyEdit = new List<PropertyEditEntity>
            {
                new PropertyEditEntity(_clipContent)
            };
            // The second argument is false on the first run and true on undo or redo.
            await UpdatePropertyEdit(propertyEdit, !_firstExecute);
        }
        #endregion

        #region AfterCPPCmd

        /// <summary>
        /// 执行命令后
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {

        }
        #endregion

        #region 执行命令

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            ChangeCrop(_changeRotation.RatioMode,
                       _changeRotation.Left,
                       _changeRotation.Top,
                       _changeRotation.Right,
                       _changeRotation.Bottom,
                       _changeRotation.CropMaxInfo,
                       stCmd);
            return stCmd;
        }

        #endregion

        #region 撤销命令

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            ChangeCrop(_srcRotation.RatioMode,
                       _srcRotation.Left,
                       _srcRotation.Top,
                       _srcRotation.Right,
                       _srcRotation.Bottom,
                       _srcRotation.CropMaxInfo,
                       stCmd);
            return stCmd;
        }

        #endregion
        /// <summary>
        /// The values are passed as strings, exactly as held in the edit models.
        /// </summary>
        private void ChangeCrop(string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo, CommandModel stCmd)
        {
            using (var logic = new MediaLogic())
            {
                CommandModel mediaCmd = logic.ChangeCrop(_clipContent,
                                                         ratioMode,
                                                         left,
                                                         top,
                                                         right,
                                                         bottom,
                                                         cropMaxInfo);

                stCmd.Combine(mediaCmd);
            }
        }

        #region SetSelection：通知前端，设置选择
        /// <summary>
        /// 设置选择
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // Selections holds only this clip, and the list itself is sent as the event data. With
            // no callback, the null result is replaced by a completed task, so the await does not
            // throw.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SelectedEvent,
                EventData = Selections
            }) ?? Task.CompletedTask);
        }
        #endregion
    }
}
