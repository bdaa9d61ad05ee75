/*
 * Splits one clip at a given frame into two pieces. The original is trimmed to end just before the
 * split frame, and a new clip is added from the split frame over the remaining source range. The
 * constructor builds the trim and the add, plus a track-transition update when the clip has In
 * keyframes. The transition swap is built during Execute because the replacement transition needs
 * the new clip's ID. Execute runs trim, add, transition delete and re-add, then the keyframe
 * update; UnExecute reverses the first four and undoes the update last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    public class SplitMediaCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly int _splitTime;
        /// <summary>
        /// Recreates the original clip's outgoing transition so that it leaves from the new second
        /// piece.
        /// </summary>
        private BasicAddTransitionCommand _addTransitionCommand;
        private BasicDeleteTransitionCommand _deleteTransitionCommand;
        private BasicMediaAddCommand _mediaAddCommand;
        private BasicMediaTrimCommand _mediaTrimCommand;
        /// <summary>
        /// Set only when the clip carries In keyframes.
        /// </summary>
        private TrackTransition.UpdateTrackTransitionCommand _updateTrackTransitionCommand;

        public SplitMediaCommand(AddClipContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
            base(afterExecCmd)
        {
            _clipContent = clipContent;
            _splitTime = splitTime;
            SeekFrame = _splitTime;
            InitCommand();
        }

        /// <summary>
        ///     执行任务完成后
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Follow-ups run in execute order after an execute and in reverse after an undo; the
            // keyframe update's follow-up comes last in both cases.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
                _mediaTrimCommand?.AfterExecuteCmd();
                _mediaAddCommand?.AfterExecuteCmd();
                _addTransitionCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTransitionCommand?.AfterExecuteCmd();
                _mediaAddCommand?.AfterExecuteCmd();
                _mediaTrimCommand?.AfterExecuteCmd();
                _deleteTransitionCommand?.AfterExecuteCmd();
            }

            _updateTrackTransitionCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            stCmd.Combine(_mediaTrimCommand?.Execute());
            if (_mediaAddCommand != null)
            {
                stCmd.Combine(_mediaAddCommand.Execute());
                // The selection and property panels take the new second piece, copied from the add
                // command.
                Selections.AddRange(_mediaAddCommand.Selections);
                PropertyEdits.AddRange(_mediaAddCommand.PropertyEdits);
            }

            // Built here, after the add has run, because the new transition starts from
            // _mediaAddCommand.Media.ID; each execute rebuilds both transition commands when a
            // transition is found.
            HandleTransition();
            stCmd.Combine(_deleteTransitionCommand?.Execute());
            stCmd.Combine(_addTransitionCommand?.Execute());
            stCmd.Combine(_updateTrackTransitionCommand?.Execute());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            stCmd.Combine(_addTransitionCommand?.UnExecute());
            stCmd.Combine(_mediaAddCommand?.UnExecute());
            stCmd.Combine(_mediaTrimCommand?.UnExecute());
            stCmd.Combine(_deleteTransitionCommand?.UnExecute());
            stCmd.Combine(_updateTrackTransitionCommand?.UnExecute());
            return stCmd;
        }

        private void InitCommand()
        {
            var lstTrackTransitionClips = new List<Models.OperationFlow.ProfessionalEntity.TrackTransition.UpdateTrackTransitionEntity>();

            var inOriginVal = int.Parse(_clipContent.In);
            var outVal = int.Parse(_clipContent.Out);
            // Negative right trim that removes the frames from the split point to the end.
            // Example: a clip spanning 0..99 split at 40 gives -(99-40+1) = -60, so the first
            // piece keeps 0..39.
            var nextTrimRight = -(_clipContent.EndTime - _splitTime + 1);

            _mediaTrimCommand = new BasicMediaTrimCommand(_clipContent, 0, nextTrimRight, AfterExecCmd, true);

            // Only clips with In keyframes get the update; the destination copy applies the same
            // right trim to its keyframes and end time, so in the example above it ends at 99-60 =
            // 39.
            if (_clipContent.KeyFrameBaseEntities.Any(s => s.KeyFrameType == Models.Model.KeyFrameModel.KeyFrameType.In))
            {
                var updateModelEntity = new Models.OperationFlow.ProfessionalEntity.TrackTransition.UpdateTrackTransitionEntity
                {
                    SrcClipContent = _clipContent.DeepCopyClipContent(),
                    DestClipContent = _clipContent.DeepCopyClipContent()
                };
                updateModelEntity.DestClipContent.UpdateKeyFrameModels(0, nextTrimRight, Models.Model.KeyFrameModel.KeyFrameType.In);
                updateModelEntity.DestClipContent.UpdateBeginEndTime(_clipContent.BeginTime, _clipContent.EndTime + nextTrimRight);
                lstTrackTransitionClips.Add(updateModelEntity);
            }

            if (lstTrackTransitionClips.Any())
            {
                _updateTrackTransitionCommand = new TrackTransition.UpdateTrackTransitionCommand(_clipContent.TrackID, lstTrackTransitionClips, AfterExecCmd);
            }

            // The second piece's source in-point moves by the split offset. Example: BeginTime 0,
            // In 10 and a split at 40 give an in-point of 50, while Out stays the original, so the
            // piece covers the rest of the source.
            var inVal = _splitTime - _clipContent.BeginTime + inOriginVal;
            var begintime = _splitTime;
            var speed = ClipHelper.GetSpeed(_clipContent.Resource);
            // Reverse playback is detected by a leading minus sign on Resource.
            var isReverse = _clipContent.Resource.StartsWith("-");
            var fc = new List<AddFilterContent>();
            // Every effect except the one titled volumefadein is copied, so the second piece
            // starts without that fade-in.
            var ids = _clipContent.EffectIds.FindAll(t => t.Title != "volumefadein");
            if (ids.Count > 0)
            {
                fc.AddRange(ids);
            }

            _mediaAddCommand = new BasicMediaAddCommand(AfterExecCmd, _clipContent.RawModel, _clipContent.TrackID, fc,
                _clipContent.AttributeInfo, _clipContent.AttributeInfo.Brightness, _clipContent.AttributeInfo.Saturation,
                _clipContent.AttributeInfo.Contrast, _clipContent.AttributeInfo.LUT3D, begintime, speed, isReverse, _clipContent.Type,
                inVal, outVal, _clipContent.SourceSpeedTotalFrames);
        }

        private void HandleTransition()
        {
            using (var transitionLogic = new TransitionLogic())
            {
                // A blank B side finds the transition leaving the original clip, which after the
                // split has to leave from the new piece instead.
                var transitionContents = transitionLogic.FindTransition(_clipContent.TrackID, _clipContent.ID, "");
                if (transitionContents != null)
                {
                    _deleteTransitionCommand = new BasicDeleteTransitionCommand(transitionContents, AfterExecCmd);
                    // The new transition keeps the old B clip, raw model, type and duration; only
                    // the A side changes, to the added clip.
                    _addTransitionCommand = new BasicAddTransitionCommand(_mediaAddCommand.Media.ID, transitionContents.ClipBID,
                        transitionContents.TrackID, transitionContents.RawModel, transitionContents.TransitionType, transitionContents.TranTime,
                        AfterExecCmd, false);
                }
            }
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}
