/*
 * Moves a clip from an attached track onto a main track as one undoable command. Construction
 * builds every sub-command. It deletes the clip (as text or as media) and its transitions, and
 * adds a copy at the main-track insertion time derived from the destination time. It deletes
 * transitions of the main-track clip under the destination, pushes the following clips and their
 * transitions later by the new clip's length, and can reposition related attached segments.
 * Execute runs the deletes, then the shifts, then the add, the attach updates and a placeholder.
 * UnExecute undoes the shifts and the add before it restores the deleted clip and transitions.
 * AfterExecuteCmd notifies in matching order, then seeks, selects and refreshes the property panel
 * for the affected clip.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.Infrastructure.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 副轨片段移动到主轨
    /// </summary>
    class MoveToMainTrackCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly int _destTime;
        private readonly string _desTrackId;
        private readonly string _srcTrack;
        /// <summary>
        /// Set by InitMainTrackAddCommand from GetMainTrackAddTime and read later by
        /// HandleMainTrackTransition and HandleMainTrackAfterClip, so InitCommand must keep that
        /// call order.
        /// </summary>
        private int _beginTime;
        private BaseCommand _clipAddCommand;
        private BaseCommand _clipDeleteCommand;
        /// <summary>
        /// Holds transitions removed from the moved clip and from the main-track clip at the
        /// destination.
        /// </summary>
        private List<BaseCommand> _lstDeleteTransitionCommand;
        private List<BaseCommand> _lstUpdateTransitionCommand;
        /// <summary>
        /// The clip and transition shift commands are created with SendToCpp false.
        /// </summary>
        private List<BaseCommand> _lstUpdateClipCommand;
        private List<BaseCommand> _lstUpdateAttachTrackPosition;
        /// <summary>
        /// When true, InitAfterAddAttachSegmentsCommand also repositions attached segments.
        /// </summary>
        private bool _sliceRelational;
        /// <summary>
        /// Length of the inserted clip, and the amount by which each following main-track clip is
        /// pushed later.
        /// </summary>
        private int _duration;

        public MoveToMainTrackCommand(AddClipContent clipContent, int destTime, string desTrackId, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _desTrackId = desTrackId;
            _srcTrack = _clipContent.TrackID;
            _sliceRelational = sliceRelational;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// Because this is async void, the awaited selection and property updates can finish after
        /// the method has returned to its caller.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _lstDeleteTransitionCommand?.ForEach(t => t.AfterExecuteCmd());
                _clipDeleteCommand?.AfterExecuteCmd();
                _lstUpdateClipCommand?.ForEach(t => t.AfterExecuteCmd());
                _lstUpdateTransitionCommand?.ForEach(t => t.AfterExecuteCmd());
                _clipAddCommand?.AfterExecuteCmd();
            }
            else
            {
                _lstUpdateClipCommand?.ForEach(t => t.AfterExecuteCmd());
                _lstUpdateTransitionCommand?.ForEach(t => t.AfterExecuteCmd());
                _clipAddCommand?.AfterExecuteCmd();
                _clipDeleteCommand?.AfterExecuteCmd();
                _lstDeleteTransitionCommand?.ForEach(t => t.AfterExecuteCmd());
            }

            // Runs in both directions; InitCommand always creates this list, so it needs no null
            // check.
            _lstUpdateAttachTrackPosition.ForEach(t => t.AfterExecuteCmd());

            // After Execute this is the newly added clip; after UnExecute it is the original
            // content on the source track.
            AddClipContent clipContent = GetCurrentAddClipContent();
            int seekTime = clipContent.BeginTime;
            PreviewSeek(seekTime, true, LimitUpgradeAction.ResetSeekTime);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(seekTime, clipContent.ID, false, true);
            await UpdatePropertyEdit(clipContent);
        }

        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            var selectModel = new SelectedOperEntity(clipContent);
            Selections.Add(selectModel);
            // Raises PTSelectOverlay with the current Selections as the event data.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.PTSelectOverlay, EventData = Selections });
        }

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var lstPropertyEdit = new List<PropertyEditEntity> { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(lstPropertyEdit, true);
        }

        private AddClipContent GetCurrentAddClipContent()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                // The new clip exists only inside the add sub-command, so it is read back from
                // whichever add command type was built.
                if (_clipAddCommand is Text.BasicAddTextCommand textAddCommand)
                    return textAddCommand.Text;
                if (_clipAddCommand is BasicMediaAddCommand mediaAddCommand)
                    return mediaAddCommand.Media;
            }
            return _clipContent;
        }

        #region 执行

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();

            // Each sub-command's own SendToCpp flag is passed, so the shift updates created with
            // false are combined with false here.
            _lstDeleteTransitionCommand?.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            stCmd.Combine(_clipDeleteCommand?.Execute(), _clipDeleteCommand?.SendToCpp);
            _lstUpdateClipCommand?.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstUpdateTransitionCommand?.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            stCmd.Combine(_clipAddCommand?.Execute(), _clipAddCommand?.SendToCpp);

            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }
        #endregion

        #region 撤销
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            var stCmd = new CommandModel();

            // Undo passes true for every sub-command, unlike Execute.
            _lstUpdateClipCommand?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            _lstUpdateTransitionCommand?.ForEach(t => stCmd.Combine(t.UnExecute(), true));
            stCmd.Combine(_clipAddCommand?.UnExecute(), true);
            stCmd.Combine(_clipDeleteCommand?.UnExecute(), true);
            _lstDeleteTransitionCommand?.ForEach(t => stCmd.Combine(t.UnExecute(), true));

            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            // The placeholder is appended last in both directions.
            stCmd.Combine(AppendPlaceholder(), true);
            return stCmd;
        }
        #endregion

        #region 初始化命令
        private void InitCommand()
        {
            // The lists are created first because the Handle methods add to them.
            _lstDeleteTransitionCommand = new List<BaseCommand>();
            _lstUpdateTransitionCommand = new List<BaseCommand>();
            _lstUpdateClipCommand = new List<BaseCommand>();
            _lstUpdateAttachTrackPosition = new List<BaseCommand>();

            // Text clips use the text delete command; every other type uses the media delete
            // command.
            if (_clipContent.RawModel._Type == Models.MaterialType.Text)
                _clipDeleteCommand = new Text.BasicDeleteTextCommand(_clipContent, AfterExecCmd);
            else
                _clipDeleteCommand = new BasicMediaDeleteCommand(_clipContent, AfterExecCmd);
            // The source-track transitions are collected before the add command sets _beginTime
            // and _duration, which the two following steps read.
            HandleAttachTrackTransition();
            InitMainTrackAddCommand();
            HandleMainTrackTransition();
            HandleMainTrackAfterClip();
        }

        private void InitMainTrackAddCommand()
        {
            int duration = 0;
            using (var logic = new MediaLogic())
            {
                _beginTime = logic.GetMainTrackAddTime(_destTime, true);
            }

            if (_clipContent.RawModel._Type == Models.MaterialType.Text)
            {
                _clipAddCommand = new Text.BasicAddTextCommand(_clipContent, _beginTime, _clipContent.Duration, _desTrackId, AfterExecCmd);
                duration = _clipContent.Duration;
            }
            else
            {
                double speed = ClipHelper.GetSpeed(_clipContent.Resource);
                // revertFlag is true when Resource begins with "-".
                bool revertFlag = _clipContent.Resource.StartsWith("-");
                int inVal = 0;
                int outVal = 0;
                CalcInOutValue(out inVal, out outVal);
                int sourceSpeedTotalFrames = _clipContent.SourceSpeedTotalFrames;
                _clipAddCommand = new BasicMediaAddCommand(AfterExecCmd, _clipContent.RawModel,
                     _desTrackId, _clipContent.EffectIds, _clipContent.AttributeInfo, _clipContent.AttributeInfo.Brightness,
                     _clipContent.AttributeInfo.Saturation
                     , _clipContent.AttributeInfo.Contrast, _clipContent.AttributeInfo.LUT3D, _beginTime, speed, revertFlag, _clipContent.Type, inVal, outVal, sourceSpeedTotalFrames);
                // The inserted length is the trimmed out minus in, converted with GetFPSLength.
                duration = TimeConverter.GetFPSLength(outVal - inVal);
            }
            if (_sliceRelational)
            {
                InitAfterAddAttachSegmentsCommand(_clipContent, _beginTime, duration);
            }
            _duration = duration;

        }

        private void InitAfterAddAttachSegmentsCommand(AddClipContent clipContent, int beginTime, int duration)
        {
            var segments = new AttachMoveToMainRelationalSegments(clipContent, beginTime, duration);

            var noEditSegment = segments.GetSegments();

            // Only segments whose begin or end would change get an update command.
            var list = noEditSegment.Where(t => t.NewBeginTime != t.SrcBeginTime || t.NewEndTime != t.SrcEndTime).ToList();
            foreach (var item in list)
            {
                var cmd = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(item, AfterExecCmd);
                if (cmd != null)
                {
                    _lstUpdateAttachTrackPosition.Add(cmd);
                }

            }
        }

        private void CalcInOutValue(out int inVal, out int outVal)
        {
            // int.Parse throws a FormatException if In or Out is not an integer string.
            inVal = int.Parse(_clipContent.In);
            outVal = int.Parse(_clipContent.Out);
            if (_clipContent.RawModel.Category == MediaType.Pictures)
            {
                var retainDuration = TimeConverter.GetFPSLength(outVal - inVal);
                // Pictures longer than 750 GetFPSLength units are cut, so out lies 750 units
                // (converted with GetOut) past in.
                if (retainDuration > 750)
                    outVal = inVal + TimeConverter.GetOut(750);
            }
        }

        private void HandleAttachTrackTransition()
        {
            HandleClipDeleteTransition(_clipContent);
        }

        private List<TransitionContent> HandleMainTrackTransition()
        {
            List<TransitionContent> lstTrans = new List<TransitionContent>();
            using (var logic = new MediaLogic())
            {
                var mainClipContent = logic.FindByTime(_destTime, "Track1");
                if (mainClipContent != null)
                {
                    // If the main clip ends exactly at the insertion point, only the lookup with
                    // its ID in the first slot runs (2); otherwise only the lookup with its ID in
                    // the second slot runs (1).
                    int transAB = mainClipContent.EndTime == TimeConverter.GetOut(_beginTime) ? 2 : 1;
                    lstTrans = HandleClipDeleteTransition(mainClipContent, transAB);
                }
            }

            return lstTrans;
        }

        private List<TransitionContent> HandleClipDeleteTransition(AddClipContent clipContent, int transAb = 0)
        {
            List<TransitionContent> lstTrans = new List<TransitionContent>();
            using (var logic = new TransitionLogic())
            {
                // 0, used for the moved clip, runs both lookups; 1 and 2 each run only one of
                // them.
                if (transAb == 0 || transAb == 2)
                {
                    var lTrans = logic.FindTransition(clipContent.TrackID, clipContent.ID, "");
                    if (lTrans != null)
                    {
                        lstTrans.Add(lTrans);
                        _lstDeleteTransitionCommand.Add(new Transition.BasicDeleteTransitionCommand(lTrans, AfterExecCmd));
                    }
                }
                if (transAb == 0 || transAb == 1)
                {
                    var rTrans = logic.FindTransition(clipContent.TrackID, "", clipContent.ID);
                    if (rTrans != null)
                    {
                        lstTrans.Add(rTrans);
                        _lstDeleteTransitionCommand.Add(new Transition.BasicDeleteTransitionCommand(rTrans, AfterExecCmd));
                    }
                }
            }
            return lstTrans;
        }

        private void HandleMainTrackAfterClip()
        {
            // The followers are laid back to back after the new clip. For example, with _beginTime
            // 100 and _duration 50, the first follower starts at 150; if it lasts 30, it ends at
            // GetOut(180) and the next one starts at 180.
            int newBeginTime = _beginTime + _duration;
            using (var logic = new MediaLogic())
            {
                var lstAfterClip = logic.GetTimeAfterClip(_beginTime, _desTrackId);
                foreach (var clipModel in lstAfterClip)
                {
                    int duration = clipModel.Duration;
                    int newEndTime = newBeginTime + duration;

                    var cmd = new UpdateBeginEndTimeCommand(clipModel
                    , newBeginTime, TimeConverter.GetOut(newEndTime), AfterExecCmd)
                    { SendToCpp = false };
                    _lstUpdateClipCommand.Add(cmd);

                    // The follower's transition is moved along with the follower's new end.
                    UpdateClipTransition(clipModel, TimeConverter.GetOut(newEndTime));
                    newBeginTime = newEndTime;
                }
            }
        }

        private void UpdateClipTransition(AddClipContent clipContent, int newEndTime)
        {
            using (var logic = new TransitionLogic())
            {
                var rTrans = logic.FindTransition(clipContent.TrackID, clipContent.ID, "");
                if (rTrans != null)
                {
                    int transitionDuration = TimeConverter.GetFPSLength(rTrans.EndTime - rTrans.BeginTime);
                    // The transition keeps its offset from the clip end: with clip end 200,
                    // transition begin 190 and new end 250, it starts at 190 - 200 + 250 = 240.
                    int newBeginTime = rTrans.BeginTime - clipContent.EndTime + newEndTime;

                    // The end is rebuilt from the original length, so the transition keeps the
                    // same length.
                    int transEndTime = newBeginTime + TimeConverter.GetOut(transitionDuration);

                    var cmd = new UpdateBeginEndTimeCommand(rTrans
                     , newBeginTime, transEndTime, AfterExecCmd)
                    { SendToCpp = false };
                    _lstUpdateTransitionCommand.Add(cmd);
                }
            }
        }
        #endregion
    }
}
