/*
 * Edits an image clip's basic properties as one undoable command made of several sub-commands. The
 * constructor compares the source and destination property models once and builds the
 * sub-commands. These remove the motions, filters and effects dropped from the destination, trim
 * the clip when the duration changed, and shift the clips that follow unless the edit applies to
 * all tracks. Execute and UnExecute first apply or revert rotate, scale and flip, then run each
 * existing sub-command in a fixed order and merge their results into one CommandModel.
 * AfterExecuteCmd forwards to the sub-commands and then refreshes the preview, selection and
 * property panels.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.Image
{
    public class ImageBasicPropertiesEditCommand : EditBaseCommand<AddClipContent, ImageBasicPropertiesModel>
    {
        #region PrivateParams

        /// <summary>
        /// When true, a duration change still trims this clip, but no following clips are shifted.
        /// </summary>
        private readonly bool _isApplyAll; //是否应用全部轨道

        private DeleteClipFilterCommand _deleteClipFilterCommand; //滤镜
        private DeleteClipMotionCommand _deleteClipMotionCommand; //动效
        private DeleteClipEffectCommand _deleteClipEffectCommand; //特效

        /// <summary>
        /// The frame the preview seeks to after each run, chosen in AfterExecuteCmd.
        /// </summary>
        private int _seekTime;

        /// <summary>
        /// Filled by CanTrim's out parameter in InitCommand and reused as the amount every
        /// following clip is shifted by.
        /// </summary>
        private int trimRight;
        private MedisTrimCommand _trimCommand; //延长素材的持续时间


        //更新持续时间后，后面的素材需要移动
        private IList<UpdateBeginEndTimeCommand> _updateBeginEndTimeCommands;

        #endregion PrivateParams

        #region OverrideMethods

        /// <summary>
        /// True until the first AfterExecuteCmd finishes. The first run keeps the caller's frame
        /// and selection; later runs jump to the clip and reselect it.
        /// </summary>
        private bool _firstExecute = true;
        public ImageBasicPropertiesEditCommand(int currentFrameIndex, AddClipContent clipContent, ImageBasicPropertiesModel srcPropertiesModel,
            ImageBasicPropertiesModel destPropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, bool isApplyAll) :
            base(currentFrameIndex, clipContent, srcPropertiesModel, destPropertiesModel, afterExecCmd)
        {
            _isApplyAll = isApplyAll;
            // Sub-commands are built here only once, so every later Execute and UnExecute replays
            // the same set.
            InitCommand();
        }

        //初始化指令（修改无法撤销的属性）
        private void InitCommand()
        {
            #region Motion

            // Items in the source whose ID is missing from the destination are removed. For
            // example, source motions 1, 2, 3 and destination motion 2 give one delete command for
            // 1 and 3. When nothing was removed no command is made, and the ?. calls in Execute
            // skip the null.
            var destMotionIds = (from s in DestProperties.Motions select s.ID);
            var deleteMotions =
                SrcProperties.Motions
                    .Where(s => !destMotionIds.Contains(s.ID))
                    .ToList();

            if (deleteMotions.Count > 0)
            {
                _deleteClipMotionCommand = new DeleteClipMotionCommand(ClipContent, deleteMotions, AfterExecCmd);
            }

            #endregion Motion

            #region Filter

            // Same ID difference as for motions, applied to filters.
            var destFilterIds = (from s in DestProperties.Filters select s.ID);
            var deleteFilters =
                SrcProperties.Filters
                    .Where(s => !destFilterIds.Contains(s.ID))
                    .ToList();

            if (deleteFilters.Count > 0)
            {
                _deleteClipFilterCommand = new DeleteClipFilterCommand(ClipContent, deleteFilters, AfterExecCmd);
            }

            #endregion Filter

            #region Effect

            // Same ID difference again, applied to effects.
            var destEffectIds = (from s in DestProperties.Effects select s.ID);
            var deleteEffects =
                SrcProperties.Effects
                    .Where(s => !destEffectIds.Contains(s.ID))
                    .ToList();

            if (deleteEffects.Count > 0)
            {
                _deleteClipEffectCommand = new DeleteClipEffectCommand(ClipContent, deleteEffects, AfterExecCmd);
            }

            #endregion Effect

            #region Trim

            if (DestProperties.Duration != SrcProperties.Duration)
            {
                // Positive when the clip is lengthened and negative when it is shortened, e.g. 150
                // to 120 gives -30. It is passed to CanTrim with 0 for the left edge.
                var changeDuration = DestProperties.Duration - SrcProperties.Duration;
                using (TrackLogic logic = new TrackLogic())
                {
                    // If CanTrim returns false no trim command is created; the shift commands
                    // below depend only on the duration comparison.
                    if (logic.CanTrim(ClipContent, ClipContent.RawModel.FpsLength, 0, changeDuration, out int newTrimLeft, out trimRight))
                    {
                        _trimCommand = new MedisTrimCommand(ClipContent, newTrimLeft, trimRight, AfterExecCmd);
                    }
                }
            }

            #endregion Trim

            // When applying to all tracks the method stops here, so no following clips are
            // shifted.
            if (_isApplyAll) return; //是否全部轨道应用
            if (SrcProperties.Duration != DestProperties.Duration)
            {
                BuildUpdateBeginEndEntityCommands();
            }

        }
        //创建Trim操作后右推素材的Commands
        private void BuildUpdateBeginEndEntityCommands()
        {
            IEnumerable<ContentBase> affectedContents;
            using (TrackLogic logic = new TrackLogic())
            {
                // Collects the contents FindAfterTimeContent returns for this clip's begin time
                // and track, minus the clip itself. ToList evaluates the filter once, so Count()
                // and both loops below use the same snapshot.
                affectedContents = logic.FindAfterTimeContent(ClipContent.BeginTime, ClipContent.TrackID)
                    .Where(s => s.ID != ClipContent.ID)
                    .ToList();
            }
            _updateBeginEndTimeCommands = new List<UpdateBeginEndTimeCommand>(affectedContents.Count());
            // Every non-audio content moves right by trimRight, e.g. with trimRight 30 a clip at
            // 200–300 becomes 230–330.
            foreach (var content in affectedContents.Where(s => s.RawModel._Type != MaterialType.Audio))
            {
                var beginTime = content.BeginTime + trimRight;
                var endTime = content.EndTime + trimRight;
                // SendToCpp is false, so Execute passes false as Combine's second argument here,
                // unlike the true used for the other sub-commands.
                var updateBeginEndTimeCommand =
                    new UpdateBeginEndTimeCommand(content, beginTime, endTime, AfterExecCmd)
                    {
                        SendToCpp = false
                    };

                _updateBeginEndTimeCommands.Add(updateBeginEndTimeCommand);
            }

            // Audio that starts exactly at the clip's begin time stays put, and other audio moves
            // by trimRight. With the clip at 100, audio at 100 stays and audio at 150 moves to
            // 180.
            var needUpdateAudios = affectedContents.Where(s => s.RawModel._Type == MaterialType.Audio
                        && s.BeginTime != ClipContent.BeginTime);
            foreach (var content in needUpdateAudios)
            {
                var beginTime = content.BeginTime + trimRight;
                var endTime = content.EndTime + trimRight;
                var updateBeginEndTimeCommand =
                    new UpdateBeginEndTimeCommand(content, beginTime, endTime, AfterExecCmd)
                    {
                        SendToCpp = false
                    };

                _updateBeginEndTimeCommands.Add(updateBeginEndTimeCommand);
            }
        }



        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();

            // The resize result is merged before the sub-commands, so it comes first in the
            // combined CommandModel.
            EditResizeProperty(SrcProperties, DestProperties, stCmd);

            // Each ?. call yields null when that part did not change. The order of these calls
            // fixes the order of the results in the merged command.
            stCmd.Combine(_deleteClipFilterCommand?.Execute(), true);
            stCmd.Combine(_deleteClipMotionCommand?.Execute(), true);
            stCmd.Combine(_deleteClipEffectCommand?.Execute(), true);
            stCmd.Combine(_trimCommand?.Execute(), true);

            if (_updateBeginEndTimeCommands != null && _updateBeginEndTimeCommands.Count > 0)
            {
                foreach (var updateBeginEndTimeCommand in _updateBeginEndTimeCommands)
                {
                    stCmd.Combine(updateBeginEndTimeCommand.Execute(), updateBeginEndTimeCommand.SendToCpp);
                }
            }
            // The placeholder is merged last, after all sub-command results.
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();

            // The arguments are swapped, so undo edits the destination values back to the source
            // ones.
            EditResizeProperty(DestProperties, SrcProperties, stCmd);

            // Undo runs the sub-commands in the same order as Execute, and each one reverts only
            // its own change.
            stCmd.Combine(_deleteClipFilterCommand?.UnExecute(), true);
            stCmd.Combine(_deleteClipMotionCommand?.UnExecute(), true);
            stCmd.Combine(_deleteClipEffectCommand?.UnExecute(), true);
            stCmd.Combine(_trimCommand?.UnExecute(), true);

            if (_updateBeginEndTimeCommands != null && _updateBeginEndTimeCommands.Count > 0)
            {
                foreach (var updateBeginEndTimeCommand in _updateBeginEndTimeCommands)
                {
                    stCmd.Combine(updateBeginEndTimeCommand.UnExecute(), updateBeginEndTimeCommand.SendToCpp);
                }
            }

            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }
        private void EditResizeProperty(ImageBasicPropertiesModel srcVideoBasicProperties,
           ImageBasicPropertiesModel destVideoBasicProperties, CommandModel commandModel)
        {
            // A resize command is built only if the rotation, either scale or either flip differs
            // between the two models.
            if (Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Rotate - destVideoBasicProperties.ResizeEditProperties.Rotate) > 0
                || Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_X - destVideoBasicProperties.ResizeEditProperties.Scale_X) > 0
                || Math.Abs(srcVideoBasicProperties.ResizeEditProperties.Scale_Y - destVideoBasicProperties.ResizeEditProperties.Scale_Y) > 0
                || srcVideoBasicProperties.ResizeEditProperties.Flip_H != destVideoBasicProperties.ResizeEditProperties.Flip_H
                || srcVideoBasicProperties.ResizeEditProperties.Flip_V != destVideoBasicProperties.ResizeEditProperties.Flip_V)
            {
                // MediaLogic is disposed right after it produces the command, which is merged into
                // the caller's CommandModel.
                using (MediaLogic logic = new MediaLogic())
                {
                    var resizeCommand = logic.EditLocationScale(ClipContent,
                        srcVideoBasicProperties.ResizeEditProperties, destVideoBasicProperties.ResizeEditProperties);
                    commandModel.Combine(resizeCommand);
                }
            }
        }

        /// <summary>
        /// Being async void, this cannot be awaited by callers. It runs the project refresh, then
        /// each sub-command's own update, then the preview seek, selection and panel updates.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _deleteClipFilterCommand?.AfterExecuteCmd();
            _deleteClipMotionCommand?.AfterExecuteCmd();
            _deleteClipEffectCommand?.AfterExecuteCmd();
            _trimCommand?.AfterExecuteCmd();

            if (_updateBeginEndTimeCommands != null && _updateBeginEndTimeCommands.Count > 0)
            {
                foreach (var updateBeginEndTimeCommand in _updateBeginEndTimeCommands)
                {
                    updateBeginEndTimeCommand.AfterExecuteCmd();
                }
            }

            // The first run seeks to the frame given to the constructor; later runs seek to the
            // clip's current begin time.
            _seekTime = _firstExecute ? CurrentFrameIndex : ClipContent.BeginTime;
            PreviewSeek(_seekTime, true);
            if (!_firstExecute)
            {
                await SetSelection();
            }
            // The last argument is false on the first run and true afterward, in step with the
            // selection reset above.
            await UpdatePreviewEdit(_seekTime, ClipContent.ID, false, !_firstExecute);
            await UpdatePropertyEdit();
            // Cleared only after all awaits, so every check above sees the same value within one
            // run.
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            // Wraps the clip in a one-entry list for the base UpdatePropertyEdit overload.
            var lstClip = new List<PropertyEditEntity>() { new PropertyEditEntity(ClipContent) };
            await UpdatePropertyEdit(lstClip, !_firstExecute);
        }



        /// <summary>
        /// The native reply message is ignored.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }
        #endregion OverrideMethods
        #region PrivateMethods
        /// <summary>
        /// Makes the edited clip the only selection and raises DataSelected with that list through
        /// AfterExecCmd.
        /// </summary>
        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(ClipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.DataSelected,
                EventData = Selections
            });
        }
        #endregion PrivateMethods
    }
}
