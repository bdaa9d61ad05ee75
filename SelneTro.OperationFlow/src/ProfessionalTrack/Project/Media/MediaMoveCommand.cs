/*
 * Moves one clip to a new start time, possibly onto another track and with left and right trims,
 * as a single undoable command. Construction chooses the child commands. A new track is added when
 * the destination index is past the existing video tracks. A cross-track move becomes a
 * delete-and-add pair, and a same-track move becomes a trim move or a plain move. Each move also
 * gets transition updates for the affected tracks and deletes any transition touching the clip on
 * its source track. Execute and UnExecute run these children in fixed but different orders and
 * finish with AppendPlaceholder. AfterExecuteCmd refreshes the project, notifies the children,
 * seeks the preview, selects the clip and updates the property panel.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class MediaMoveCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        /// <summary>
        /// Begin time of the clip at its destination.
        /// </summary>
        private int _destTime;
        private string _desTrackId;
        /// <summary>
        /// Set only for a cross-track move, always together with _mdedisDeleteCommand.
        /// </summary>
        private BasicMediaAddCommand _medisAddCommand;
        private BasicMediaDeleteCommand _mdedisDeleteCommand;
        /// <summary>
        /// Set only for a same-track move. It holds a MoveMedisTrimCommand when either trim is
        /// non-zero, otherwise a BasicMediaMoveCommand.
        /// </summary>
        private BaseCommand _moveMedisCommand;
        private List<BaseCommand> _lstDeleteTransitionCommand;
        /// <summary>
        /// Stays null unless the destination track index is past the current video track count.
        /// </summary>
        private AddMediaTrackCommand _addTrackCommand;
        private IList<UpdateTrackTransitionCommand> _updateTrackTransitionCommands;
        /// <summary>
        /// Track the clip sat on when the command was built, captured before any child command
        /// runs.
        /// </summary>
        private string _srcTrack;
        /// <summary>
        /// Offsets added to the clip's parsed In (left) and Out (right) values and to its end time.
        /// For example, In 30 with _trimLeft 5 becomes 35.
        /// </summary>
        private int _trimLeft;
        private int _trimRight;

        public MediaMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _desTrackId = desTrackId;
            _srcTrack = _clipContent.TrackID;
            // InitCommand reads every field assigned above, so those assignments must come first.
            InitCommand();
        }

        /// <summary>
        /// Because this method is async void, the caller returns at the first await and cannot
        /// await the seek, selection and property updates.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            NotifyMedia();

            // For a cross-track move this is null and nothing is notified here; that pair is
            // handled in NotifyMedia.
            _moveMedisCommand?.AfterExecuteCmd();

            foreach (var deleteTransitionCommand in _lstDeleteTransitionCommand)
            {
                deleteTransitionCommand.AfterExecuteCmd();
            }

            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                updateTrackTransitionCommand.AfterExecuteCmd();
            }
            // After Execute of a cross-track move, the clip on the timeline is the one
            // BasicMediaAddCommand created, so its Media is used. In every other case the original
            // clip is used.
            AddClipContent clipContent = GetCurrentAddClipContent();
            var seekTime = clipContent.BeginTime;
            // Seeks the preview to the clip's begin time so the moved or restored clip is shown.
            PreviewSeek(seekTime, true, LimitUpgradeAction.Media);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(seekTime, clipContent.ID);
            await UpdatePropertyEdit(clipContent);
        }

        private AddClipContent GetCurrentAddClipContent()
        {
            return CurrentCmdExecuteType == CmdExecuteType.Execute && _medisAddCommand != null ? _medisAddCommand.Media : this._clipContent;
        }

        /// <summary>
        /// Replaces the whole selection with this one clip, then raises HandleSelection with the
        /// Selections list.
        /// </summary>
        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.HandleSelection,
                EventData = Selections
            });
        }

        /// <summary>
        /// Wraps the clip in a single PropertyEditEntity and passes true as the second argument.
        /// </summary>
        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var lstProperty = new List<PropertyEditEntity>() { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(lstProperty, true);
        }

        /// <summary>
        /// On Execute, the order is track add, then clip delete, then clip add. On UnExecute, it is
        /// clip add, then clip delete, then track add. _mdedisDeleteCommand is checked through
        /// _medisAddCommand because InitMoveCommand creates both together.
        /// </summary>
        private void NotifyMedia()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                if (_medisAddCommand != null)
                {
                    _mdedisDeleteCommand.AfterExecuteCmd();
                    _medisAddCommand.AfterExecuteCmd();
                }
            }
            else
            {
                if (_medisAddCommand != null)
                {
                    _medisAddCommand.AfterExecuteCmd();
                    _mdedisDeleteCommand.AfterExecuteCmd();
                }

                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// Transitions touching the clip are removed before it leaves its place. The new track is
        /// created before the add command places the clip on it, and the delete runs before the
        /// add.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();

            foreach (var deleteTransitionCommand in _lstDeleteTransitionCommand)
            {
                stCmd.Combine(deleteTransitionCommand.Execute(), isContains: true);
            }

            if (_addTrackCommand != null)
            {
                stCmd.Combine(_addTrackCommand.Execute(), isContains:true);
            }

            if (_mdedisDeleteCommand != null)
            {
                stCmd.Combine(_mdedisDeleteCommand.Execute(), isContains: true);
            }

            if (_medisAddCommand != null)
            {
                stCmd.Combine(_medisAddCommand.Execute(), isContains: true);
            }

            if (_moveMedisCommand != null)
            {
                stCmd.Combine(_moveMedisCommand.Execute(), isContains: true);
            }

            // Transition updates run after the clip is in its final position.
            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                stCmd.Combine(updateTrackTransitionCommand.Execute(), isContains:true);
            }

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        /// <summary>
        /// The add is undone before the delete, so the clip leaves the destination before it
        /// returns to the source. Transition updates are reverted before the added track is
        /// removed. The deleted transitions come back last, once the clip is back in place.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();

            if (_medisAddCommand != null)
            {
                stCmd.Combine(_medisAddCommand.UnExecute(), isContains: true);
            }

            if (_mdedisDeleteCommand != null)
            {
                stCmd.Combine(_mdedisDeleteCommand.UnExecute(), isContains: true);
            }

            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                stCmd.Combine(updateTrackTransitionCommand.UnExecute(), isContains: true);
            }

            if (_addTrackCommand != null)
            {
                stCmd.Combine(_addTrackCommand.UnExecute(), isContains: true);
            }

            if (_moveMedisCommand != null)
            {
                stCmd.Combine(_moveMedisCommand.UnExecute(), isContains: true);
            }

            foreach (var deleteTransitionCommand in _lstDeleteTransitionCommand)
            {
                stCmd.Combine(deleteTransitionCommand.UnExecute(), isContains:true);
            }

            stCmd.Combine(AppendPlaceholder(), true);

            return stCmd;
        }

        /// <summary>
        /// Initialize the undo and redo commands required within the operating class, which is the core logic of this class
        /// </summary>
        private void InitCommand()
        {
            // Created first because the HandleTransition calls at the end of this method append to
            // it.
            _lstDeleteTransitionCommand = new List<BaseCommand>();

            InitTrackCommand();

            InitMoveCommand();

            InitUpdateTrackTransitionCommands();

            // Looks up a transition on the source track with this clip as the first clip and an
            // empty second clip. The next call swaps the roles, so up to two transitions get a
            // delete command.
            HandleTransition(_clipContent.TrackID, _clipContent.ID, string.Empty);

            HandleTransition(_clipContent.TrackID, string.Empty, _clipContent.ID);
        }

        /// <summary>
        /// The three branches match InitMoveCommand: cross-track, same track with trims, and a
        /// plain same-track move.
        /// </summary>
        private void InitUpdateTrackTransitionCommands()
        {
            _updateTrackTransitionCommands = new List<UpdateTrackTransitionCommand>();

            // When dragging tracks, you need to adjust the internal transition
            if (_srcTrack != _desTrackId)
            {
                // The source-side entity has a null destination, marking the clip as leaving the
                // source track.
                var srcUpdateTrackTransitionEntity = new UpdateTrackTransitionEntity()
                {
                    SrcClipContent = _clipContent.DeepCopyClipContent(),
                    DestClipContent = null,
                };

                var lstSrcTransitionEntity = new List<UpdateTrackTransitionEntity>() { srcUpdateTrackTransitionEntity };

                _updateTrackTransitionCommands.Add(new UpdateTrackTransitionCommand(_srcTrack, lstSrcTransitionEntity, this.AfterExecCmd));

                // The destination-side entity has a null source, marking the clip as arriving on
                // the destination track.
                var destUpdateTrackTransitionEntity = new UpdateTrackTransitionEntity()
                {
                    SrcClipContent = null,
                    DestClipContent = _clipContent.DeepCopyClipContent(),
                };

                destUpdateTrackTransitionEntity.DestClipContent.TrackID = _desTrackId;
                // Key frames are adjusted for the trims before the times are set.
                destUpdateTrackTransitionEntity.DestClipContent.UpdateKeyFrameModels(_trimLeft, _trimRight);
                // The end is _destTime plus Duration plus _trimRight minus _trimLeft. For example,
                // destTime 50, Duration 100, trimRight -20 and trimLeft 10 give 50 + 100 - 20 - 10
                // = 120.
                destUpdateTrackTransitionEntity.DestClipContent.UpdateBeginEndTime(_destTime, _destTime + _clipContent.Duration + _trimRight - _trimLeft);

                var lstDestTransitionEntity = new List<UpdateTrackTransitionEntity>() { destUpdateTrackTransitionEntity };

                _updateTrackTransitionCommands.Add(new UpdateTrackTransitionCommand(_desTrackId, lstDestTransitionEntity, this.AfterExecCmd));
            }
            else if (_trimLeft != 0 || _trimRight != 0)
            {
                // If it overlaps with the internal transition, modify the transition
                var updateTrackTransitionEntity = new UpdateTrackTransitionEntity()
                {
                    SrcClipContent = _clipContent.DeepCopyClipContent(),
                    DestClipContent = _clipContent.DeepCopyClipContent(),
                };
                // Here the source and destination tracks are the same, so a single entity holds
                // the clip before and after the trimmed move.
                updateTrackTransitionEntity.DestClipContent.UpdateKeyFrameModels(_trimLeft, _trimRight);

                updateTrackTransitionEntity.DestClipContent.UpdateBeginEndTime(_destTime, _destTime + _clipContent.Duration + _trimRight - _trimLeft);

                var lstTransitionEntity = new List<UpdateTrackTransitionEntity>() { updateTrackTransitionEntity };

                _updateTrackTransitionCommands.Add(new UpdateTrackTransitionCommand(_desTrackId, lstTransitionEntity, AfterExecCmd));
            }
            else
            {
                // If it overlaps with the internal transition, modify the transition
                var updateTrackTransitionEntity = new UpdateTrackTransitionEntity()
                {
                    SrcClipContent = _clipContent.DeepCopyClipContent(),
                    DestClipContent = _clipContent.DeepCopyClipContent(),
                };
                // With no trims the length is unchanged. For example, destTime 40 and Duration 100
                // give the range 40 to 140.
                updateTrackTransitionEntity.DestClipContent.UpdateBeginEndTime(_destTime, _destTime + _clipContent.Duration);

                var lstTransitionEntity = new List<UpdateTrackTransitionEntity>() { updateTrackTransitionEntity };

                _updateTrackTransitionCommands.Add(new UpdateTrackTransitionCommand(_desTrackId, lstTransitionEntity, this.AfterExecCmd));
            }
        }

        private void InitMoveCommand()
        {
            if (_srcTrack != _desTrackId)
            {
                // A move across tracks is modelled as a delete from the source plus a fresh add on
                // the destination.
                _mdedisDeleteCommand = new BasicMediaDeleteCommand(_clipContent, AfterExecCmd);

                // Speed and reverse are read from the resource so the re-added clip keeps them.
                var speed = ClipHelper.GetSpeed(_clipContent.Resource);
                var isReverse = ClipHelper.GetIsReverse(_clipContent.Resource);

                // In and Out are parsed from strings, so int.Parse throws if either is not an
                // integer. The trims shift them; for example, Out 130 with _trimRight -10 becomes
                // 120.
                _medisAddCommand = new BasicMediaAddCommand(AfterExecCmd, _clipContent.RawModel, _desTrackId, _clipContent.EffectIds, _clipContent.AttributeInfo,
                    _clipContent.AttributeInfo.Brightness, _clipContent.AttributeInfo.Saturation, _clipContent.AttributeInfo.Contrast, _clipContent.AttributeInfo.LUT3D, _destTime, speed, isReverse,
                    _clipContent.Type, int.Parse(_clipContent.In) + _trimLeft, int.Parse(_clipContent.Out) + _trimRight, _clipContent.SourceSpeedTotalFrames);
            }
            else if (_trimLeft != 0 || _trimRight != 0)
            {
                _moveMedisCommand = new MoveMedisTrimCommand(_clipContent, _destTime, _trimLeft, _trimRight, AfterExecCmd);
            }
            else
            {
                using var trackLogic = new TrackLogic();
                // The move index is computed from the target range _destTime to _destTime plus
                // Duration.GetOut().
                var index = trackLogic.CalcSameTrackMoveIndex(_clipContent, _destTime, _destTime + _clipContent.Duration.GetOut());
                _moveMedisCommand = new BasicMediaMoveCommand(_clipContent, index, _destTime, _destTime + _clipContent.Duration.GetOut(), AfterExecCmd);
            }
        }

        /// <summary>
        /// Adds a delete command only when TransitionLogic finds a transition for the given clip
        /// pair on the track.
        /// </summary>
        private void HandleTransition(string trackId, string clipA, string clipB)
        {
            using var transitionLogic = new TransitionLogic();
            var transition = transitionLogic.FindTransition(trackId, clipA, clipB);
            if (transition != null)
            {
                _lstDeleteTransitionCommand.Add(new BasicDeleteTransitionCommand(transition, this.AfterExecCmd));
            }
        }

        private void InitTrackCommand()
        {
            using var trackLogic = new TrackLogic();
            var videoTrackCount = trackLogic.GetVideoTrackCount();
            // The destination id is turned into a track index and compared with the highest
            // existing index, count - 1. For example, 3 video tracks (indices 0 to 2) and
            // destination index 3 give 2 < 3, so a track is added.
            var destTrackID = _desTrackId.GetTrackID();
            if (videoTrackCount - 1 < destTrackID)
            {
                AddNewTrack();
            }
        }

        private void AddNewTrack()
        {
            _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
        }
    }
}
