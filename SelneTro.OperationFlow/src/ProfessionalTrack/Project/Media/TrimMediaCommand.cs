/*
 * Trims one clip by a left and a right frame amount and keeps its transitions consistent with the
 * moved edges. Construction logs the operation and builds the trim. It schedules deletion of the
 * transition on each moved edge, and for a left trim it adds a track-transition update that shifts
 * the clip's In keyframes and times. Execute and UnExecute run these children and append a
 * placeholder result. AfterExecuteCmd then seeks the preview to the trimmed edge and refreshes the
 * selection, preview and property panels, treating the first run differently from later undo and
 * redo runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class TrimMediaCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly int _trimLeft;
        private readonly int _trimRight;
        private BasicMediaTrimCommand _mediaTrimCommand;
        /// <summary>
        /// Holds zero, one or two deletions, one for each trimmed edge that has a transition.
        /// </summary>
        private List<BaseCommand> _lstDeleteTransitionCommand;
        private TrackTransition.UpdateTrackTransitionCommand _updateTrackTransitionCommand;
        /// <summary>
        /// Stays true until the first AfterExecuteCmd completes; every later run is an undo or
        /// redo.
        /// </summary>
        private bool _firstExecute = true;

        public TrimMediaCommand(AddClipContent clipContent, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
            base(afterExecCmd)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            InitCommand();
        }

        /// <summary>
        ///     执行任务完成后
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _mediaTrimCommand?.AfterExecuteCmd();
            var seekTime = _clipContent.BeginTime;
            // Seeks to the start edge for a left-only trim and to the end edge otherwise, so when
            // both edges move the end wins.
            if (_trimRight != 0)
            {
                seekTime = _clipContent.EndTime;
            }

            foreach (var item in _lstDeleteTransitionCommand)
            {
                item.AfterExecuteCmd();
            }

            _updateTrackTransitionCommand?.AfterExecuteCmd();
            PreviewSeek(seekTime, true, LimitUpgradeAction.Trim);
            // The selection event is re-sent only on undo and redo runs, not on the first run.
            if (!_firstExecute)
            {
                await SetSelection();
            }

            await UpdatePreviewEdit(seekTime, _clipContent.ID, false, true);
            await UpdatePropertyEdit();
            // Cleared after the awaits above, so UpdatePropertyEdit still sees the first-run
            // value.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();
            // On execute, transitions are deleted before the trim; on undo, the trim is reverted
            // before they are restored.
            foreach (var item in _lstDeleteTransitionCommand)
            {
                stCmd.Combine(item.Execute());
            }
            if (_mediaTrimCommand != null)
            {
                stCmd.Combine(_mediaTrimCommand.Execute());
            }

            if (_updateTrackTransitionCommand != null)
            {
                stCmd.Combine(_updateTrackTransitionCommand.Execute());
            }

            // A placeholder result is appended after the children on both execute and undo.
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = new CommandModel();
            if (_mediaTrimCommand != null)
            {
                stCmd.Combine(_mediaTrimCommand.UnExecute());
            }
            foreach (var item in _lstDeleteTransitionCommand)
            {
                stCmd.Combine(item.UnExecute());
            }

            if (_updateTrackTransitionCommand != null)
            {
                stCmd.Combine(_updateTrackTransitionCommand.UnExecute());
            }

            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        private void InitCommand()
        {
            _lstDeleteTransitionCommand = new List<BaseCommand>();
            // Records the trim in the user operation log and through GaService before any child
            // command is built.
            RecodeOperate(_clipContent?.RawModel);
            _mediaTrimCommand = new BasicMediaTrimCommand(_clipContent, _trimLeft, _trimRight, AfterExecCmd, false);
            // A right trim drops the transition where this clip is the A side, the one leaving it.
            if (_trimRight != 0)
            {
                HandleTransition(_clipContent.TrackID, _clipContent.ID, "");
            }

            // A left trim drops the transition where this clip is the B side, the one entering it.
            if (_trimLeft != 0)
            {
                HandleTransition(_clipContent.TrackID, "", _clipContent.ID);
                // The keyframe update is built for every left trim, whether or not the clip has In
                // keyframes.
                InitUpdateTrackTransitionCommand();
            }
        }

        private void HandleTransition(string trackId, string clipA, string clipB)
        {
            using (var transitionLogic = new TransitionLogic())
            {
                var transitionContents = transitionLogic.FindTransition(trackId, clipA, clipB);
                if (transitionContents != null)
                {
                    _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionContents, AfterExecCmd));
                }
            }
        }

        private void InitUpdateTrackTransitionCommand()
        {
            var lstTrackTransitionClips = new List<Models.OperationFlow.ProfessionalEntity.TrackTransition.UpdateTrackTransitionEntity>();
            var updateModelEntity = new Models.OperationFlow.ProfessionalEntity.TrackTransition.UpdateTrackTransitionEntity
            {
                SrcClipContent = _clipContent.DeepCopyClipContent(),
                DestClipContent = _clipContent.DeepCopyClipContent()
            };
            // Shifts the destination copy's In keyframes by the left trim, while the source copy
            // keeps the pre-trim values.
            updateModelEntity.DestClipContent.UpdateKeyFrameModels(_trimLeft, _trimLeft, KeyFrameType.In);
            // Begin and end move by their own trim amounts, as the trim moves the clip's edges.
            updateModelEntity.DestClipContent.UpdateBeginEndTime(_clipContent.BeginTime + _trimLeft, _clipContent.EndTime + _trimRight);
            lstTrackTransitionClips.Add(updateModelEntity);
            _updateTrackTransitionCommand = new TrackTransition.UpdateTrackTransitionCommand(_clipContent.TrackID, lstTrackTransitionClips, AfterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            UserOperate?.GeneralOperate("trim", "Video Trim:" + material?.FileName, false);
            GaService?.RecordBehavior(new MaterialTrimModel());
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // Passes the rebuilt selection list to the callback as SelectedMaterial event data.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SelectedMaterial,
                EventData = Selections
            });
        }

        private async Task UpdatePropertyEdit()
        {
            var propertyList = new List<PropertyEditEntity> { new PropertyEditEntity(_clipContent) };
            // The second argument is true only on undo and redo runs.
            await UpdatePropertyEdit(propertyList, !_firstExecute);
        }
    }
}
