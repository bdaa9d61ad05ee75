/*
 * Edits an image clip's basic properties as one undoable command. The constructor compares the
 * before and after models once. It builds child commands for motions, filters and effects that
 * were removed, and a trim command when the duration changed. Execute applies the resize change
 * first and then runs each child command that exists. UnExecute applies the resize change in
 * reverse and undoes those same child commands. AfterExecuteCmd refreshes the project, passes the
 * follow-up call to the children and then moves the preview; it behaves differently on its first
 * call than on later redo or undo calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Ext;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.AttachTrack.Image
{
    /// <summary>
    /// 修改图片基础属性
    /// </summary>
    public class ImageBasicPropertiesEditCommand : EditBaseCommand<AddClipContent, ImageBasicPropertiesModel>
    {
        #region Property

        /// <summary>
        /// Each child command below is created only in InitCommand, and only when it has work to
        /// do; a null field means that part of the edit is skipped everywhere.
        /// </summary>
        private DeleteClipFilterCommand _deleteClipFilterCommand;
        private DeleteClipEffectCommand _deleteClipEffectCommand;
        private DeleteClipMotionCommand _deleteClipMotionCommand;
        private BasicMediaTrimCommand _trimCommand;
        /// <summary>
        /// Preview position used by the last AfterExecuteCmd call: the caller's frame on the first
        /// call, the clip's begin time after that.
        /// </summary>
        private int _seekTime;

        #endregion


        #region Constructor
        /// <summary>
        /// Stays true until the first AfterExecuteCmd finishes, so later calls (undo or redo) can
        /// be told apart from the first one.
        /// </summary>
        private bool _firstExecute = true;
        /// <summary>
        /// 修改图片基础属性
        /// </summary>
        /// <param name="currentFrameIndex">当前时间点</param>
        /// <param name="clipContent">图片</param>
        /// <param name="srcPropertiesModel">属性修改前</param>
        /// <param name="destPropertiesModel">属性修改后</param>
        /// <param name="afterExecCmd">回调</param>
        public ImageBasicPropertiesEditCommand(int currentFrameIndex, AddClipContent clipContent,
            ImageBasicPropertiesModel srcPropertiesModel, ImageBasicPropertiesModel destPropertiesModel,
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
            // Deletions are found by ID difference: with source motion IDs {1,2,3} and destination
            // IDs {2}, motions 1 and 3 are handed to the delete command.
            var destMotionIds = DestProperties.Motions.Select(s => s.ID);
            var deleteMotionList = SrcProperties.Motions.Where(s => !destMotionIds.Contains(s.ID)).ToList();
            // When nothing was removed, no delete command is created, so Execute and UnExecute
            // skip motions entirely.
            if (deleteMotionList.Count > 0)
            {
                _deleteClipMotionCommand = new DeleteClipMotionCommand(ClipContent, deleteMotionList, AfterExecCmd);
            }

            var destFilterIds = DestProperties.Filters.Select(s => s.ID);
            var deleteFilterList = SrcProperties.Filters.Where(s => !destFilterIds.Contains(s.ID)).ToList();
            if (deleteFilterList.Count > 0)
            {
                _deleteClipFilterCommand = new DeleteClipFilterCommand(ClipContent, deleteFilterList, AfterExecCmd);
            }

            var destEffectIds = DestProperties.Effects.Select(s => s.ID);
            var deleteEffectList = SrcProperties.Effects.Where(s => !destEffectIds.Contains(s.ID)).ToList();
            if (deleteEffectList.Count > 0)
            {
                _deleteClipEffectCommand = new DeleteClipEffectCommand(ClipContent, deleteEffectList, AfterExecCmd);
            }

            // A trim is considered only when the duration changed; equal durations leave
            // _trimCommand null.
            if (DestProperties.Duration != SrcProperties.Duration)
            {
                // Positive when the clip gets longer and negative when it gets shorter, e.g. 100
                // to 150 gives 50.
                var changeTime = DestProperties.Duration - SrcProperties.Duration;
                AddClipContent addClipContent = null;
                using (var mediaLogic = new MediaLogic())
                {
                    // Looks up the clip as currently stored by ID and track, instead of using the
                    // ClipContent instance the command was given.
                    addClipContent = mediaLogic.FindClip(ClipContent.ID, ClipContent.TrackID);
                }
                // The trim command is created only if the clip was found and AttachElementCanTrim,
                // called with 0 and the duration difference, returns true and supplies the left
                // and right trim amounts.
                if (addClipContent != null && Unitity.AttachElementCanTrim(addClipContent, 0, changeTime, out int trimLeft, out int trimRight))
                {
                    _trimCommand = new BasicMediaTrimCommand(ClipContent, trimLeft, trimRight, AfterExecCmd);
                }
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
            // Records the direction so shared base logic knows this run is a forward execution.
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var commandModel = new CommandModel();
            // The resize change goes first, and the child results are merged after it in a fixed
            // order: filters, motions, effects, then trim.
            EditResizeProperty(SrcProperties, DestProperties, commandModel);

            if (_deleteClipFilterCommand != null)
            {
                var delCommandModel = _deleteClipFilterCommand.Execute();
                commandModel.Combine(delCommandModel);
            }

            if (_deleteClipMotionCommand != null)
            {
                var delCommandModel = _deleteClipMotionCommand.Execute();
                commandModel.Combine(delCommandModel);
            }

            if (_deleteClipEffectCommand != null)
            {
                var delCommandModel = _deleteClipEffectCommand.Execute();
                commandModel.Combine(delCommandModel);
            }

            if (_trimCommand != null)
            {
                var trimCommandModel = _trimCommand.Execute();
                commandModel.Combine(trimCommandModel);
            }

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
            // Source and destination are swapped, so the clip's rotation, scale and flips go back
            // to their values before the edit.
            EditResizeProperty(DestProperties, SrcProperties, commandModel);

            // Each child command that Execute ran is undone here; children that were never created
            // stay skipped.
            if (_deleteClipFilterCommand != null)
            {
                var revertCommandModel = _deleteClipFilterCommand.UnExecute();
                commandModel.Combine(revertCommandModel);
            }

            if (_deleteClipMotionCommand != null)
            {
                var revertCommandModel = _deleteClipMotionCommand.UnExecute();
                commandModel.Combine(revertCommandModel);
            }
            if (_deleteClipEffectCommand != null)
            {
                var revertCommandModel = _deleteClipEffectCommand.UnExecute();
                commandModel.Combine(revertCommandModel);
            }
            if (_trimCommand != null)
            {
                var revertCommandModel = _trimCommand.UnExecute();
                commandModel.Combine(revertCommandModel);
            }
            return commandModel;
        }

        #endregion


        #region EditProperty

        /// <summary>
        /// 修改画幅变化比例
        /// </summary>
        /// <param name="srcImageBasicProperties"></param>
        /// <param name="destImageBasicProperties"></param>
        /// <param name="commandModel"></param>
        private void EditResizeProperty(ImageBasicPropertiesModel srcImageBasicProperties, ImageBasicPropertiesModel destImageBasicProperties, CommandModel commandModel)
        {
            // Calls into MediaLogic only when rotation, either scale or either flip differs; any
            // non-zero difference in the numeric values counts as a change.
            if (Math.Abs(srcImageBasicProperties.ResizeEditProperties.Rotate - destImageBasicProperties.ResizeEditProperties.Rotate) > 0 ||
                Math.Abs(srcImageBasicProperties.ResizeEditProperties.Scale_X - destImageBasicProperties.ResizeEditProperties.Scale_X) > 0 ||
                Math.Abs(srcImageBasicProperties.ResizeEditProperties.Scale_Y - destImageBasicProperties.ResizeEditProperties.Scale_Y) > 0 ||
                srcImageBasicProperties.ResizeEditProperties.Flip_H != destImageBasicProperties.ResizeEditProperties.Flip_H ||
                srcImageBasicProperties.ResizeEditProperties.Flip_V != destImageBasicProperties.ResizeEditProperties.Flip_V)
            {
                using (var mediaLogic = new MediaLogic())
                {
                    // Receives both the old and the new resize values, so the same call covers
                    // Execute and UnExecute just by swapping the arguments.
                    var model = mediaLogic.EditLocationScale(ClipContent,
                        srcImageBasicProperties.ResizeEditProperties,
                        destImageBasicProperties.ResizeEditProperties);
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
            // The project is refreshed before the children's follow-up work and before the preview
            // seek, so both use the updated state.
            RefreshProject();
            if (_deleteClipFilterCommand != null)
            {
                _deleteClipFilterCommand.AfterExecuteCmd();
            }
            if (_deleteClipMotionCommand != null)
            {
                _deleteClipMotionCommand.AfterExecuteCmd();
            }
            if (_deleteClipEffectCommand != null)
            {
                _deleteClipEffectCommand.AfterExecuteCmd();
            }
            if (_trimCommand != null)
            {
                _trimCommand.AfterExecuteCmd();
            }
            // On the first call the preview stays at the frame where the edit was made; on undo or
            // redo it jumps to the clip's start so the affected clip is visible.
            _seekTime = _firstExecute ? CurrentFrameIndex : ClipContent.BeginTime;
            PreviewSeek(_seekTime,true);
            // Selection is reset only on later calls; on the first call the selection is left as
            // it is.
            if (!_firstExecute)
            {
                await SetSelection();
            }
            var propertyEditList = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(ClipContent)
            };
            // The second argument is true only after the first call, and this method passes the
            // same flag to the preview update below.
            await UpdatePropertyEdit(propertyEditList, !_firstExecute);
            await UpdatePreviewEdit(_seekTime, ClipContent.ID, false, true);
            // Cleared last, because every step above reads the flag.
            _firstExecute = false;
        }

        /// <summary>
        /// Passes the message on to the filter, motion and trim child commands that exist.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            if (_deleteClipFilterCommand != null)
            {
                _deleteClipFilterCommand.AfterCPPCmd(msg);
            }
            if (_deleteClipMotionCommand != null)
            {
                _deleteClipMotionCommand.AfterCPPCmd(msg);
            }

            if (_trimCommand != null)
            {
                _trimCommand.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Makes this clip the only entry in Selections and then raises a DeselectAll event that
        /// carries that list, through the callback if one was supplied.
        /// </summary>
        private async Task SetSelection()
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
