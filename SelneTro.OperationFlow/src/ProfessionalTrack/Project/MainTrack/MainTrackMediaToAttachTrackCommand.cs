/*
 * Moves a clip off the main track onto an attached track as one undoable step. The constructor
 * builds every sub-command from the store's current state. These cover: a new video track if the
 * destination does not exist yet, deletion of the clip and of the transitions found around it, a
 * back-to-back repack of the following main-track clips and their transitions, an add of a trimmed
 * copy at the destination, and an optional relational move. Execute runs them in that order and
 * UnExecute in exact reverse. AfterExecuteCmd follows the same direction through
 * CurrentCmdExecuteType, then seeks, selects and refreshes the panels for whichever clip is now
 * current.
 */
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Communication;
using SelneTro.Models.Ext;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    class MainTrackMediaToAttachTrackCommand : BaseCommand
    {
        #region 变量
        private readonly AddClipContent _clipContent;
        private readonly int _destTime;
        private readonly string _desTrackId;
        private readonly string _srcTrack;
        /// <summary>
        /// Caller-supplied trim amounts, added together to the clip's Out point when the copy is
        /// built.
        /// </summary>
        private int _trimLeft;
        private int _trimRight;
        private int _beginTime;

        /// <summary>
        /// Null unless the destination track index lies past the existing video tracks.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// After a successful Execute, this holds the new clip that GetCurrentAddClipContent
        /// returns.
        /// </summary>
        private BaseCommand _clipAddCommand;
        private BaseCommand _clipDeleteCommand;

        /// <summary>
        /// These three lists are filled in InitCommand with deletions for transitions touching the
        /// moved clip, retimes for the following clips' transitions, and retimes for the following
        /// clips.
        /// </summary>
        private List<BaseCommand> _lstDeleteTransitionCommand;
        private List<BaseCommand> _lstUpdateTransitionCommand;
        private List<BaseCommand> _lstUpdateClipCommand;

        /// <summary>
        /// Built only when sliceRelational is set and an add command was created.
        /// </summary>
        private MainMoveToAttachRelationalCommand _attachRelationalCommand = null;
        private bool _sliceRelational;
        #endregion

        public MainTrackMediaToAttachTrackCommand(AddClipContent clipContent, int destTime, string desTrackId,int trimLeft,int trimRight, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _desTrackId = desTrackId;
            _srcTrack = _clipContent.TrackID;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _sliceRelational = sliceRelational;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override async void AfterExecuteCmd()
        {
            // Chosen before forwarding, so the seek, selection and panels follow the added copy
            // after Execute and the original clip after undo.
            AddClipContent clipContent = GetCurrentAddClipContent();
            var seekTime = clipContent.BeginTime;

            // Forwarding mirrors Execute's order on execute and UnExecute's reverse order on undo.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _lstDeleteTransitionCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _lstUpdateClipCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _lstUpdateTransitionCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _clipDeleteCommand?.AfterExecuteCmd();
                _clipAddCommand?.AfterExecuteCmd();
                _attachRelationalCommand?.AfterExecuteCmd();
            }
            else
            {
                _attachRelationalCommand?.AfterExecuteCmd();
                _clipAddCommand?.AfterExecuteCmd();
                _lstUpdateClipCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _lstUpdateTransitionCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _clipDeleteCommand?.AfterExecuteCmd();
                _lstDeleteTransitionCommand?.ForEach(t => { t.AfterExecuteCmd(); });
                _addTrackCommand?.AfterExecuteCmd();
            }

            PreviewSeek(seekTime, true, LimitUpgradeAction.Relational);

            await SetSelection(clipContent);
            await UpdatePreviewEdit(seekTime, clipContent.ID, false, true);
            await UpdatePropertyEdit(clipContent);
        }
        
        /// <summary>
        /// After Execute the current clip is the new one held by the add command, read through its
        /// text or media subtype. On undo, or when no add command exists, it is the original clip.
        /// </summary>
        private AddClipContent GetCurrentAddClipContent()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                if (_clipAddCommand is BasicAddTextCommand textAddCmd)
                    return textAddCmd.Text;
                if (_clipAddCommand is BasicMediaAddCommand basicMedialAddCmd)
                    return basicMedialAddCmd.Media;
            }
            return _clipContent;
        }

        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            // The selection comes from the add command. If none was built, an empty selection goes
            // out with the refresh.
            if (_clipAddCommand != null)
                Selections.AddRange(_clipAddCommand.Selections);

            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshTimeLine,
                EventData = Selections
            }));
        }
        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            if (_clipAddCommand != null)
                await UpdatePropertyEdit(_clipAddCommand.PropertyEdits, true);
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            CommandModel stCmd = new CommandModel();

            // The new track must exist before the copy is placed on it, so it comes first here and
            // is removed last on undo.
            stCmd.Combine(_addTrackCommand?.Execute(), true);
            _lstDeleteTransitionCommand?.ForEach(t => { stCmd.Combine(t.Execute(), t.SendToCpp); });
            _lstUpdateClipCommand?.ForEach(t => { stCmd.Combine(t.Execute(), t.SendToCpp); });
            _lstUpdateTransitionCommand?.ForEach(t => { stCmd.Combine(t.Execute(), t.SendToCpp); });
            // The clip is deleted after the following clips and transitions are retimed and before
            // its copy is added.
            stCmd.Combine(_clipDeleteCommand?.Execute(), _clipDeleteCommand?.SendToCpp);
            // _clipAddCommand stays null when the trimmed length is under the minimum, and the
            // null-conditional calls then skip it. SetSelection and UpdatePropertyEdit skip it as
            // well.
            stCmd.Combine(_clipAddCommand?.Execute(), _clipAddCommand?.SendToCpp);
            stCmd.Combine(_attachRelationalCommand?.Execute(), _attachRelationalCommand?.SendToCpp);

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            CommandModel stCmd = new CommandModel();

            // Exact reverse of Execute, so each step is undone against the state its own Execute
            // produced.
            stCmd.Combine(_attachRelationalCommand?.UnExecute(), _attachRelationalCommand?.SendToCpp);
            stCmd.Combine(_clipAddCommand?.UnExecute(), _clipAddCommand?.SendToCpp);
            _lstUpdateClipCommand?.ForEach(t => { stCmd.Combine(t.UnExecute(), t.SendToCpp); });
            _lstUpdateTransitionCommand?.ForEach(t => { stCmd.Combine(t.UnExecute(), t.SendToCpp); });
            stCmd.Combine(_clipDeleteCommand?.UnExecute(), _clipDeleteCommand?.SendToCpp);
            _lstDeleteTransitionCommand?.ForEach(t => { stCmd.Combine(t.UnExecute(), t.SendToCpp); });
            stCmd.Combine(_addTrackCommand?.UnExecute(), true);

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        #region add clip before delete clip
        private void InitCommand()
        {
            _lstDeleteTransitionCommand = new List<BaseCommand>();
            _lstUpdateTransitionCommand = new List<BaseCommand>();
            _lstUpdateClipCommand = new List<BaseCommand>();

            // Every lookup below reads the store before anything executes, so all positions refer
            // to the layout before the move. The delete command type follows the material type:
            // text gets the text deletion, anything else the media deletion.
            InitTrackCommand();
            if (_clipContent.RawModel._Type == MaterialType.text)
                _clipDeleteCommand = new BasicDeleteTextCommand(_clipContent, AfterExecCmd);
            else
                _clipDeleteCommand = new BasicMediaDeleteCommand(_clipContent, AfterExecCmd);

            // The following clips are repacked before the transition search, and the add command
            // is built last.
            HandleMainTrackAfterClip();
            HandleMainTrackTransition();
            InitAttachTrackAddCommand();
        }

        private void InitTrackCommand()
        {
            using (var track = new TrackLogic())
            {
                var videoCcount = track.GetVideoTrackCount();
                var trackID = _desTrackId.GetTrackID();
                // Example: with 2 video tracks, a destination that parses to 2 gives 1 < 2, so a
                // track is prepared. A destination of 0 or 1 needs none. At most one track is
                // added.
                if ((videoCcount - 1) < trackID)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd);
                }
            }
        }

        private void InitAttachTrackAddCommand()
        {
            // int.Parse throws on a non-numeric In or Out, which aborts construction of the whole
            // command.
            int trimBeginTime = int.Parse(_clipContent.In);
            // Both trims are added to the end point. Example: Out 300 with trims 0 and -40 gives
            // 260.
            int trimEndTime = int.Parse(_clipContent.Out) + _trimLeft + _trimRight;
            if (_clipContent.RawModel._Type == MaterialType.text)
                trimBeginTime = 0;
            // For spans shorter than GetMinFPS frames, neither the add nor the relational command
            // is built, and the move only removes the clip from the main track.
            if (TimeConverter.GetFPSLength(trimEndTime - trimBeginTime) < TimeConverter.GetMinFPS())
                return;
            int duration = TimeConverter.GetFPSLength(trimEndTime - trimBeginTime);

            if (_clipContent.RawModel._Type == MaterialType.text)
            {
                _clipAddCommand = new BasicAddTextCommand(_clipContent, _destTime, duration, _desTrackId, AfterExecCmd);
            }
            else
            {
                // The speed is read from the resource string, and a leading '-' marks it as
                // reversed. Both go to the add command along with the trimmed in and out points.
                double speed = ProjectService.Helper.ClipHelper.GetSpeed(_clipContent.Resource);
                bool isReverse = _clipContent.Resource.StartsWith("-");
                _clipAddCommand = new BasicMediaAddCommand(
                                        AfterExecCmd,
                                        _clipContent.RawModel,
                                        _desTrackId,
                                        _clipContent.EffectIds,
                                        _clipContent.AttributeInfo,
                                        _clipContent.AttributeInfo.Brightness,
                                        _clipContent.AttributeInfo.Saturation,
                                        _clipContent.AttributeInfo.Contrast,
                                        _clipContent.AttributeInfo.LUT3D,
                                        _destTime,
                                        speed,
                                        isReverse,
                                        _clipContent.Type,
                                        trimBeginTime,
                                        trimEndTime,
                                        _clipContent.SourceSpeedTotalFrames);
            }

            if (_sliceRelational)
                _attachRelationalCommand = new MainMoveToAttachRelationalCommand(_clipContent, _desTrackId, _destTime, duration, _trimLeft, _trimRight, AfterExecCmd);
        }

        private List<TransitionContent> HandleMainTrackTransition()
        {
            return HandleClipDeleteTransition(_clipContent);
        }

        // 处理移动后面一段操作
        private void HandleMainTrackAfterClip()
        {
            // The first following clip takes the moved clip's begin time, and each later one
            // starts where the previous ended, closing the gap. Example: for a moved clip at
            // 100–200, following clips of duration 50 and 30 start at 100 and 150 and end at 150
            // and 180, before GetOut is applied.
            int curBeginTime = _clipContent.BeginTime;
            using (var mediaLogic = new MediaLogic())
            {
                foreach (var item in mediaLogic.GetTimeAfterClip(_clipContent.EndTime, _clipContent.TrackID))
                {
                    int curEndTime = curBeginTime + item.Duration;

                    // SendToCpp is false on these retimes, and that flag is later passed to
                    // Combine.
                    var commandt = new UpdateBeginEndTimeCommand(item, curBeginTime, curEndTime.GetOut(), AfterExecCmd)
                    {
                        SendToCpp = false
                    };
                    _lstUpdateClipCommand.Add(commandt);

                    // The helper is called with the clip's old EndTime still in place, so the
                    // transition keeps its offset from the clip's end.
                    UpdateClipTransition(item, curEndTime.GetOut());

                    curBeginTime = curEndTime;
                }
            }
        }

        private List<TransitionContent> HandleClipDeleteTransition(AddClipContent clipContent)
        {
            List<TransitionContent> lstTransition = new List<TransitionContent>();
            using (var transLogic = new TransitionLogic())
            {
                // Two lookups are made: one by track and clip ID, and one passing the clip ID as
                // the third argument. Each hit is queued for deletion and added to the returned
                // list.
                var transition = transLogic.FindTransition(clipContent.TrackID, clipContent.ID);
                if (transition != null)
                {
                    lstTransition.Add(transition);
                    _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transition, AfterExecCmd));
                }
                var transitionBefore = transLogic.FindTransition(clipContent.TrackID, "", clipContent.ID);
                if (transitionBefore != null)
                {
                    lstTransition.Add(transitionBefore);
                    _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transitionBefore, AfterExecCmd));
                }
            }
            return lstTransition;
        }

        private void UpdateClipTransition(AddClipContent clipContent, int newEndTime)
        {
            using (var transLogic = new TransitionLogic())
            {
                var transition = transLogic.FindTransition(clipContent.TrackID, clipContent.ID);
                if (transition != null)
                {
                    // The transition keeps its frame length, and its begin keeps the same distance
                    // from the clip's end. Example: a transition at 190–210 on a clip ending at
                    // 200, whose new end is 150, now begins at 140.
                    int duration = TimeConverter.GetFPSLength(transition.EndTime - transition.BeginTime);
                    var beginTime = transition.BeginTime - clipContent.EndTime + newEndTime;
                    var endTime = beginTime + duration.GetOut();

                    var commandt = new UpdateBeginEndTimeCommand(transition, beginTime, endTime, AfterExecCmd)
                    {
                        SendToCpp = false
                    };
                    _lstUpdateTransitionCommand.Add(commandt);
                }
            }
        }
        #endregion
    }
}
