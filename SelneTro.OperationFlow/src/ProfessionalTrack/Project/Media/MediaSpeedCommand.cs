/*
 * Changes a clip's playback speed and optionally reverses it as one undoable step, with every side
 * effect held in child commands built once in the constructor. The constructor logs the operation,
 * works out the clip's length at the new and the original speed, then asks MediaLogic which
 * following clips, transitions, sticker keyframes and audio fades must change, and turns each
 * answer into a child command. Execute and UnExecute run those children and merge their results
 * into one CommandModel that ends with a placeholder entry. AfterExecuteCmd lets each child notify
 * the UI, then seeks the preview to the clip start and refreshes the selection and property
 * panels.
 */
using SelneTro.AutoTaskService;
using SelneTro.Bll;
using SelneTro.DataCache;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.Material;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.PreviewService;
using SelneTro.ProjectService;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    public class MediaSpeedCommand : BaseCommand
    {
        #region command - variable
        /// <summary>
        /// The clip being changed; every child command is built against this same object.
        /// </summary>
        private readonly SelneTro.Models.JsonModels.AddClipContent _clipContent;

        private readonly bool _reverse;

        private readonly double _speed;

        /// <summary>
        /// The speed is read from the clip's resource in the constructor, before anything changes
        /// it, so it keeps the original value for the length calculations and for undo.
        /// </summary>
        private readonly double _srcSpeed;

        private AudioEditCommand _audioEditCommand;

        /// <summary>
        /// Stays true until the first AfterExecuteCmd finishes, so the first run skips reselecting
        /// the clip and later undo or redo runs reselect it.
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// This is the clip length at the new speed, set by CalcSpeedLength; _srcSpeedLength holds
        /// the same length at the original speed.
        /// </summary>
        private int _speedLength;

        // Media Speed
        private SpeedMediaCommand _speedMediaCommand;

        // Track Transition
        private BaseCommand _deleteTransitionCommand;

        private int _srcSpeedLength;

        // Track Clip
        private List<BaseCommand> _subCommands;

        // Track Transition
        private List<BaseCommand> _lstUpdateTransitionCommand;

        // Track Transition
        private UpdateTrackTransitionCommand _updateTrackTransitionCommand;

        #endregion

        #region constructor function

        /// <summary>
        ///  media speed command
        /// </summary>
        /// <param name="clipContent">clip content</param>
        /// <param name="speed">speed value</param>
        /// <param name="reverse">reverse flag</param>
        /// <param name="afterExecCmd">cmd after operate</param>
        public MediaSpeedCommand(AddClipContent clipContent, double speed, bool reverse, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _speed = speed;
            _reverse = reverse;
            // This must run before RecodeUserOper and InitCommand, which both compare against or
            // compute from the original speed.
            _srcSpeed = _clipContent.Resource.GetSpeed();
            RecodeUserOper();
            // Child commands are created here once, so every Execute and UnExecute replays the
            // same precomputed plan.
            InitCommand();
        }


        #endregion

        #region private function

        /// <inheritdoc/>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            // Each child gets its own UI notification in turn; the children that may be absent are
            // null-checked, and the lists are always created, so they are at worst empty.
            _speedMediaCommand?.AfterExecuteCmd();

            if (_audioEditCommand != null)
                _audioEditCommand.AfterExecuteCmd();

            foreach (var subCommand in _subCommands)
            {
                subCommand.AfterExecuteCmd();
            }
            foreach (var subCommand in _lstUpdateTransitionCommand)
            {
                subCommand.AfterExecuteCmd();
            }
            if (_deleteTransitionCommand != null)
                _deleteTransitionCommand.AfterExecuteCmd();

            if (_updateTrackTransitionCommand != null)
                _updateTrackTransitionCommand.AfterExecuteCmd();

            var seekTime = _clipContent.BeginTime;
            // The preview is moved to the clip's begin time, which the speed change leaves in
            // place.
            PreviewSeek(seekTime, true, LimitUpgradeAction.Split);
            // Reselection only happens on undo or redo, because on the first run the clip is
            // presumably already selected by the user.
            if (!_firstExecute)
                await SetSelection();
            await UpdatePreviewEdit(seekTime, _clipContent.ID);
            await UpdatePropertyEdit();
            _firstExecute = false;
        }

        private async Task UpdatePropertyEdit()
        {
            var lstSelection = new List<PropertyEditEntity> { new PropertyEditEntity(_clipContent) };
            // The second argument is false on the first run and true on later runs, so the
            // property panel can tell a replay from the original action.
            await UpdatePropertyEdit(lstSelection, !_firstExecute);
        }

        /// <inheritdoc/>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <inheritdoc/>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stRet = new CommandModel();

            // The transition is deleted before the speed change, which alters the clip's length
            // and the positions of the clips after it.
            if (_deleteTransitionCommand != null)
                stRet.Combine(_deleteTransitionCommand.Execute());
            if (_speedMediaCommand != null)
                stRet.Combine(_speedMediaCommand.Execute());
            if (_audioEditCommand != null)
                stRet.Combine(_audioEditCommand.Execute());
            foreach (var subCommand in _subCommands)
            {
                stRet.Combine(subCommand.Execute());
            }
            foreach (var subCommand in _lstUpdateTransitionCommand)
            {
                stRet.Combine(subCommand.Execute());
            }
            if (_updateTrackTransitionCommand != null)
                stRet.Combine(_updateTrackTransitionCommand.Execute());
            // The placeholder result is appended after every child, in both Execute and UnExecute.
            stRet.Combine(AppendPlaceholder());
            return stRet;
        }

        /// <inheritdoc/>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stRet = new CommandModel();
            // On undo the deleted transition is restored only after the speed, audio, clip and
            // transition changes have been undone.
            if (_speedMediaCommand != null)
                stRet.Combine(_speedMediaCommand.UnExecute());
            if (_audioEditCommand != null)
                stRet.Combine(_audioEditCommand.UnExecute());
            foreach (var subCommand in _subCommands)
            {
                stRet.Combine(subCommand.UnExecute());
            }
            foreach (var subCommand in _lstUpdateTransitionCommand)
            {
                stRet.Combine(subCommand.UnExecute());
            }
            if (_deleteTransitionCommand != null)
                stRet.Combine(_deleteTransitionCommand.UnExecute());
            if (_updateTrackTransitionCommand != null)
                stRet.Combine(_updateTrackTransitionCommand.UnExecute());
            stRet.Combine(AppendPlaceholder());
            return stRet;
        }

        private void RecodeUserOper()
        {
            if (_reverse)
            {
                UserOperate?.GeneralOperate("reverse", "Video Reverse:" + _clipContent.RawModel.FileName, false);
                GaService?.RecordBehavior(new MaterialReverseModel(true));
            }
            // The speed log records only a real change away from normal speed. Example: source 1.5
            // and new 1 logs nothing, while source 1 and new 0.5 logs a slow change.
            if (_speed != 1 && _speed != _srcSpeed)
            {
                var bSpeedFast = _speed > 1;
                UserOperate?.GeneralOperate((bSpeedFast ? "fast" : "slow") + " speed", string.Format("Video Speed({0}):{1}", _speed, _clipContent.RawModel.FileName), false);
                GaService?.RecordBehavior(new MaterialSpeedModel(bSpeedFast));
            }
        }

        private void InitCommand()
        {
            // default
            _subCommands = new List<BaseCommand>();
            _lstUpdateTransitionCommand = new List<BaseCommand>();
            // speed media command
            CalcSpeedLength();
            _speedMediaCommand = new SpeedMediaCommand(_clipContent, _speed, _speedLength,_srcSpeed,
                _srcSpeedLength, _reverse, AfterExecCmd);
            // other command
            InitAfterCommand();
            InitMediaAudioPropertiesCommand();
        }

        private void InitAfterCommand()
        {
            using (var logic = new MediaLogic())
            {
                // This one list of clips whose begin and end times move feeds clip commands,
                // transition commands and sticker updates, so all three agree.
                var beginEndTimeUpdatedClips = logic.FinMediaOperBySpeed(_clipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
                InitAfterClipCommand(beginEndTimeUpdatedClips);
                InitTransitionCommand(beginEndTimeUpdatedClips);
                 
                InitTrackTransition(logic, beginEndTimeUpdatedClips);
            }
        }

        private void InitAfterClipCommand(List<TrackClipOperEntity> beginEndTimeUpdatedClips)
        {
            // Non-transition clips go to _subCommands; transition clips are handled by
            // InitTransitionCommand.
            Unitity.ConvertTrackClipOperCommand(beginEndTimeUpdatedClips.FindAll(t => t.ClipContent.RawModel._Type != MaterialType.Transition), _subCommands, AfterExecCmd);
        }

        private void InitTransitionCommand(List<TrackClipOperEntity> beginEndTimeUpdatedClips)
        {
                // Slowing down (for example source 2 and new 0.5) updates the affected transition
                // clips. Speeding up or keeping the speed (for example 1 and 2) instead deletes
                // the transition found for this clip.
                if (_srcSpeed > _speed)
                {
                    Unitity.ConvertTrackClipOperCommand(beginEndTimeUpdatedClips.FindAll(t => t.ClipContent.RawModel._Type == MaterialType.Transition), _lstUpdateTransitionCommand, AfterExecCmd);
                }
                else
                    _deleteTransitionCommand = HandleDeleteTransition(_clipContent.TrackID, _clipContent.ID, "");
        }


        private void InitTrackTransition(MediaLogic logic, List<TrackClipOperEntity> beginEndTimeUpdatedClips)
        {
            var lstTrackTransitionModels = new List<UpdateTrackTransitionEntity>();
            //当前轨道涉及视频变速变长或变短
            var tupSpeed = logic.CalcMediaSpeedAndReverse(_clipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            // A null result means the speed change moves nothing, so no sticker or
            // track-transition update is built.
            if (tupSpeed == null)
                return;

            var nInFrame = tupSpeed.Item1;

            // This gives the change in clip length: the in-to-out frame span at the new speed,
            // converted by GetFPSLength, minus the current Duration. Example: if the converted
            // span is 150 and Duration is 100, the difference is 50 and the end time moves to
            // EndTime + 50.
            var nLengthDiff = TimeConverter.GetFPSLength(tupSpeed.Item2 - nInFrame) - _clipContent.Duration;
            if (_clipContent.KeyFrameBaseEntities.Any(s => s.KeyFrameType == KeyFrameType.Sticker))
            {
                // The source copy keeps the old state for undo, and the destination copy carries
                // the new state.
                var model = new UpdateTrackTransitionEntity()
                {
                    SrcClipContent = _clipContent.DeepCopyClipContent(),
                    DestClipContent = _clipContent.DeepCopyClipContent()
                };

                model.DestClipContent.UpdateKeyFrameModels(0, nLengthDiff, KeyFrameType.Sticker);
                model.DestClipContent.UpdateBeginEndTime(_clipContent.BeginTime, _clipContent.EndTime + nLengthDiff);
                lstTrackTransitionModels.Add(model);
            }
            foreach (var trackClipOperEntity in beginEndTimeUpdatedClips)
            {
                // Following clips with sticker keyframes only take their newly computed begin and
                // end times; their keyframes are not shifted.
                if (trackClipOperEntity.ClipContent is AddClipContent tmpAddClipContent && tmpAddClipContent.KeyFrameBaseEntities.Any(s => s.KeyFrameType == KeyFrameType.Sticker))
                {
                    var model = new UpdateTrackTransitionEntity()
                    {
                        SrcClipContent = tmpAddClipContent.DeepCopyClipContent(),
                        DestClipContent = tmpAddClipContent.DeepCopyClipContent()
                    };
                    model.DestClipContent.UpdateBeginEndTime(trackClipOperEntity.BeginTime, trackClipOperEntity.EndTime);
                    lstTrackTransitionModels.Add(model);
                }
            }
            // The track-transition command is created only when at least one clip needs an update,
            // so it stays null otherwise.
            if (lstTrackTransitionModels.Any())
            {
                _updateTrackTransitionCommand = new UpdateTrackTransitionCommand(_clipContent.TrackID,
                    lstTrackTransitionModels,
                    AfterExecCmd);
            }
        }

        /// <summary>
        /// Returns null when no matching transition exists, and Execute and UnExecute skip a null
        /// command.
        /// </summary>
        private BaseCommand HandleDeleteTransition(string trackId, string clipA, string clipB)
        {
            using (var transitionLogic = new TransitionLogic())
            {
                var transitionContent = transitionLogic.FindTransition(trackId, clipA, clipB);
                if (transitionContent != null)
                {
                    return new BasicDeleteTransitionCommand(transitionContent, AfterExecCmd);
                }
            }
            return null;
        }

        private void InitMediaAudioPropertiesCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> nPair = null;
            using (var logic = new MediaLogic())
            {
                nPair = logic.CalcAudioFadeInOutBySetSpeed(_clipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }

            // A null pair means the fades need no change, and no audio command is created.
            if (nPair != null)
            {
                _audioEditCommand = new AudioEditCommand(_clipContent, nPair.Item1, nPair.Item2, AfterExecCmd, false);
            }
        }

        private void CalcSpeedLength()
        {
            // At speed 1 the raw FPS length is used directly. At any other speed the length comes
            // from the clip's speed property; for example, speed 2 passes 2 to
            // GetSpeedPropertyLength.
            _speedLength = _speed == 1 ? _clipContent.RawModel.FpsLength : GetSpeedPropertyLength(_clipContent, _speed);
            _srcSpeedLength = _srcSpeed == 1 ? _clipContent.RawModel.FpsLength : GetSpeedPropertyLength(_clipContent);
        }

        /// <summary>
        /// When no speed is passed, the default 0 goes to the clip's GetSpeedPropertyLength, which
        /// is how the original-speed length is asked for.
        /// </summary>
        private int GetSpeedPropertyLength(AddClipContent addClip, double speed = 0)
        {
            return addClip.GetSpeedPropertyLength(speed);
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));
            // When there is no callback, a completed task is awaited, so SetSelection still
            // finishes normally.
            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.AddSelection,
                EventData = Selections
            }) ?? Task.CompletedTask);
        }
        #endregion
    }
}
