/*
 * Removes one audio or video track from the professional timeline as a single undoable command
 * built from smaller commands. The constructor reads the track layout once and fills typed lists.
 * These hold segment deletes for the removed track and for each track after it, empty-track
 * deletions for those tracks, and new tracks plus segment adds that put each later track's
 * segments back one id lower. Execute runs segment deletes, then track deletes, then track adds,
 * then segment adds, and merges every result into one CommandModel; UnExecute undoes them in a
 * mirrored order. AfterExecuteCmd refreshes the project, notifies each sub-command in that same
 * order, then clears the selection.
 */
namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SelneTro.Communication;
    using SelneTro.Models;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
    using SelneTro.Models.OperationFlow;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
    using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
    using SelneTro.ProjectService.Helper;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

    /// <summary>
    /// Keeps no project data beyond the sub-command lists. InitCommand creates every list before
    /// the constructor returns, so Execute, UnExecute and both notify methods always loop over a
    /// list, possibly empty, and never over null.
    /// </summary>
    internal class DeleteSelectedTrackCommand : BaseCommand
    {
        /// <summary>
        /// String id of the track to remove; AudioTrackIdToInt or MediaTrackToInt turns it into the
        /// number compared with each track's id, and it is only read while the sub-commands are
        /// built.
        /// </summary>
        private string _trackId;

        /// <summary>
        /// Picks the audio path or the video path and defaults to video; it must match the kind of
        /// id in _trackId, because each path parses the id with its own converter.
        /// </summary>
        private readonly bool _isAudio;

        /// <summary>
        /// 增加轨道.
        /// </summary>
        private List<AddTrackCommand> _addTrackCommands;

        /// <summary>
        /// 删除轨道.
        /// </summary>
        private List<DeleteEmptyTrackCommand> _deleteTrackCommands;

        #region 片段添加命令相关

        /// <summary>
        /// 动画添加命令集合.
        /// </summary>
        private List<BasicAddAnimationCommand> _animationAddCommands;

        /// <summary>
        /// 音频添加命令
        /// </summary>
        private List<BaseCommand> _audioAddCommands;

        /// <summary>
        /// 滤镜添加命令集合.
        /// </summary>
        private List<BaseCommand> _filterAddCommands;

        /// <summary>
        /// 特效添加命令集合.
        /// </summary>
        private List<BaseCommand> _effectAddCommands;

        /// <summary>
        /// 媒体添加命令集合.
        /// </summary>
        private List<BaseCommand> _mediaAddCommands;

        /// <summary>
        /// 动效添加命令集合.
        /// </summary>
        private List<BaseCommand> _motionAddCommands;

        /// <summary>
        /// 文本添加命令集合.
        /// </summary>
        private List<BaseCommand> _textAddCommands;

        /// <summary>
        /// 转场添加命令集合.
        /// </summary>
        private List<BaseCommand> _transitionAddCommands;

        #endregion 片段添加命令相关.

        #region 片段删除命令相关

        /// <summary>
        /// 动画删除命令集合.
        /// </summary>
        private List<BaseCommand> _animationDeleteCommands;

        /// <summary>
        /// 音频删除命令
        /// </summary>
        private List<BaseCommand> _audioDeleteCommands;

        /// <summary>
        /// 滤镜删除命令集合.
        /// </summary>
        private List<BaseCommand> _filterDeleteCommands;

        /// <summary>
        /// 特效删除命令集合.
        /// </summary>
        private List<BaseCommand> _effectDeleteCommands;

        /// <summary>
        /// 媒体删除命令集合.
        /// </summary>
        private List<BaseCommand> _mediaDeleteCommands;

        /// <summary>
        /// 动效删除命令集合.
        /// </summary>
        private List<BaseCommand> _motionDeleteCommands;

        /// <summary>
        /// 文本删除命令集合.
        /// </summary>
        private List<BaseCommand> _textDeleteCommands;

        /// <summary>
        /// 转场删除命令集合.
        /// </summary>
        private List<BaseCommand> _transitionDeleteCommands;

        #endregion 片段删除命令相关.

        /// <summary>
        /// Builds all sub-commands right away from the track data read here, so a later Execute or
        /// UnExecute replays that snapshot. The afterExecCmd callback goes to the base class and is
        /// passed on as AfterExecCmd to every sub-command created in the init methods.
        /// </summary>
        public DeleteSelectedTrackCommand(string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd,bool isAudio=false)
            : base(afterExecCmd)
        {
            _trackId = trackId;
            _isAudio = isAudio;
            // InitCommand reads both _trackId and _isAudio, so they must be assigned before this
            // call.
            this.InitCommand();

        }

        /// <summary>
        /// Does nothing with msg; all follow-up work for this command happens in AfterExecuteCmd.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
        }

        /// <inheritdoc/>
        public override async void AfterExecuteCmd()
        {
            // Refreshes once for the whole batch before any sub-command is notified, then chooses
            // the notify order from the mode that Execute or UnExecute last recorded in
            // CurrentCmdExecuteType.
            this.RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                this.NotifyExecute();
            }
            else
            {
                this.NotifyUnExecute();
            }
            // Because the method is async void, callers cannot await it; if UpdatePropertyEdit
            // completes asynchronously, the selection reset and the SelectedSegment event finish
            // after the method has already returned to its caller.
            await this.SetSelectionAndUpdateEdit();


        }

        /// <summary>
        /// Notifies sub-commands in exactly the order Execute ran them: segment deletes
        /// (transitions first, audio last), track deletes, track adds, then segment adds
        /// (transitions after media, audio last). If Execute's order changes, this method must
        /// change with it so notifications keep the same sequence.
        /// </summary>
        private void NotifyExecute()
        {
            foreach (var cmd in _transitionDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _mediaDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _textDeleteCommands )
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _animationDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _filterDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _effectDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _motionDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _audioDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _deleteTrackCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _addTrackCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _mediaAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _textAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _animationAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _filterAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var   cmd in _effectAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _motionAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _transitionAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _audioAddCommands)
            {
                cmd.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// Mirrors UnExecute's order. Re-added segments are reverted first with transitions
        /// leading. The added tracks are then removed and the deleted tracks restored. Finally the
        /// original segments come back, with transitions after the clips they join and audio last.
        /// </summary>
        private void NotifyUnExecute()
        {
            foreach (var cmd in _transitionAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _mediaAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _textAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _animationAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _filterAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _effectAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _motionAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _audioAddCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _addTrackCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _deleteTrackCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _mediaDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _textDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _animationDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _filterDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _effectDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _motionDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _transitionDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _audioDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// Empties Selections, because the segments it held may have been removed or moved to new
        /// tracks. It then resets the property editor and raises SelectedSegment with the now-empty
        /// collection, so listeners see no selection.
        /// </summary>
        private async Task SetSelectionAndUpdateEdit()
        {
            this.Selections.Clear();

            List<PropertyEditEntity> emptyPropertyEditList = new();
            // The empty list matches the empty selection set just above.
            await this.UpdatePropertyEdit(emptyPropertyEditList,true);

            // 多选处理
            await this.AfterExecCmd(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SelectedSegment,
                EventData = this.Selections,
            });
        }

        /// <inheritdoc/>
        public override CommandModel Execute()
        {
            // Recorded first so that AfterExecuteCmd later picks NotifyExecute.
            this.CurrentCmdExecuteType = CmdExecuteType.Execute;
            // Accumulates every sub-command's CommandModel; when all lists are empty, the empty
            // model is returned unchanged.
            CommandModel cmd = new ();

            // Transitions are deleted before the media clips named by their ClipAID and ClipBID.
            foreach (var command in _transitionDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _mediaDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _textDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _animationDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _filterDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _effectDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _motionDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            // Only the audio lists are filled on the audio path, and only the other segment lists
            // on the video path, so each run touches one kind of segment.
            foreach (var command in _audioDeleteCommands)
            {
                cmd.Combine(command.Execute());
            }

            // Track deletes run only after every segment delete has run, so each track is removed
            // after its segments have been taken off.
            foreach (var command in _deleteTrackCommands)
            {
                cmd.Combine(command.Execute());
            }

            // New tracks are created before any segment add, so the moved segments are re-added in
            // the same run onto tracks that this step has just added.
            foreach (var command in _addTrackCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _mediaAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _textAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _animationAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _filterAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _effectAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _motionAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            // Transitions are re-added only after media, text and the other segments, so the clips
            // named by ClipAID and ClipBID are back first.
            foreach (var command in _transitionAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            foreach (var command in _audioAddCommands)
            {
                cmd.Combine(command.Execute());
            }

            return cmd;
        }

        /// <inheritdoc/>
        public override CommandModel UnExecute()
        {
            // Recorded first so that AfterExecuteCmd later picks NotifyUnExecute.
            this.CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmd = new ();

            // Undo begins with the re-added transitions, then takes the moved segments off the new
            // tracks before those tracks are removed.
            foreach (var command in _transitionAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _mediaAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _textAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _animationAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _filterAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _effectAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _motionAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _audioAddCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            // Removes the added tracks, then restores the deleted ones, before any original
            // segment is put back on them.
            foreach (var command in _addTrackCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _deleteTrackCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            // Original segments come back media first, with transitions after the clips they link;
            // inside each list the sub-commands run in build order, not reversed.
            foreach (var command in _mediaDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _textDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _animationDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _filterDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _effectDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _motionDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _transitionDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            foreach (var command in _audioDeleteCommands)
            {
                cmd.Combine(command.UnExecute());
            }

            return cmd;
        }

        /// <summary>
        /// Creates every list before either path runs, so whichever lists a path leaves unfilled
        /// stay empty rather than null.
        /// </summary>
        private void InitCommand()
        {
            _addTrackCommands = new List<AddTrackCommand>();
            _deleteTrackCommands = new List<DeleteEmptyTrackCommand>();
            _mediaDeleteCommands = new List<BaseCommand>();
            _textDeleteCommands = new List<BaseCommand>();
            _animationDeleteCommands = new List<BaseCommand>();
            _filterDeleteCommands = new List<BaseCommand>();
            _effectDeleteCommands = new List<BaseCommand>();
            _motionDeleteCommands = new List<BaseCommand>();
            _transitionDeleteCommands = new List<BaseCommand>();
            _audioAddCommands = new List<BaseCommand>();
            _audioDeleteCommands = new List<BaseCommand>();
            _mediaAddCommands = new List<BaseCommand>();
            _textAddCommands = new List<BaseCommand>();
            _animationAddCommands = new List<BasicAddAnimationCommand>();
            _filterAddCommands = new List<BaseCommand>();
            _effectAddCommands = new List<BaseCommand>();
            _motionAddCommands = new List<BaseCommand>();
            _transitionAddCommands = new List<BaseCommand>();
            if (_isAudio)
            {
                this.InitAudioDeleteCommand();
            }
            else
            {
                this.InitMediaDeleteCommand();
            }

        }

        private void InitAudioDeleteCommand()
        {
            // AudioTrackIdToInt gives the number that each audio track's own id is compared
            // against below.
            int loseTrackId = _trackId.AudioTrackIdToInt();
            using TrackLogic trackLogic = new();
            var audioTracks = trackLogic.GetAllAudioTrack();
            // With only one audio track, that track is kept and only its segments are deleted,
            // whatever id _trackId holds.
            if (audioTracks.Count == 1)
            {
                // Cast requires every segment content on the track to be an AddClipContent; any
                // other content throws InvalidCastException and aborts construction.
                foreach (var addClipContent in audioTracks.First().Segments.Select(t => t.Content).Cast<AddClipContent>())
                {
                    _audioDeleteCommands.Add(new BasicDeleteAudioCommand(addClipContent, this.AfterExecCmd));
                }

                // Returns before any track command is built, so the sole audio track itself
                // survives with nothing to renumber.
                return;
            }
            // nextTrackId is the id the next surviving track will take. It starts at the removed
            // track's id, so with tracks 1 to 4 and track 2 removed, tracks 3 and 4 are rebuilt as
            // 2 and 3.
            int nextTrackId = loseTrackId;
            // Ids are compared per track, but nextTrackId grows in list order, so the renumbering
            // relies on audioTracks arriving in ascending id order.
            foreach (var audioTrackData in audioTracks)
            {
                int trackId = audioTrackData.ID.AudioTrackIdToInt();
                // Tracks before the removed one keep their ids and get no commands.
                if (trackId < loseTrackId)
                {
                    continue;
                }
                // Segments are read by track id through GetAudioSegments here, unlike the
                // single-track case, which reads the track's own Segments.
                var audioSegments = trackLogic.GetAudioSegments(audioTrackData.ID);
                // The removed track only gets deletes for its segments; nothing is re-added for
                // it.
                if (trackId == loseTrackId)
                {
                    foreach (var clip in audioSegments)
                    {
                        _audioDeleteCommands.Add(new BasicDeleteAudioCommand(clip, AfterExecCmd));
                    }
                }
                else
                {
                    // Each later track gets one new track carrying its lock state, and its
                    // segments are deleted and re-added on the lower id. With tracks 1 to 4 and 2
                    // removed, this yields two AddTrackCommands and three
                    // DeleteEmptyTrackCommands, for 2, 3 and 4.
                    _addTrackCommands.Add(new AddTrackCommand(this.AfterExecCmd,true, audioTrackData.IsLocked));
                    this.InitAudioSegmentCommand(audioSegments, nextTrackId.AudioTrackIdToString());
                    ++nextTrackId;
                }

                // Reached for the removed track and for every later one, so both the removed track
                // and the old copies of the moved tracks are deleted.
                _deleteTrackCommands.Add(new DeleteEmptyTrackCommand(audioTrackData, this.AfterExecCmd,true));
            }
        }

        /// <summary>
        /// Pairs a delete of each clip with an add of the same clip on trackId. The add copies the
        /// raw model, begin time, in point, duration, effect ids, and the speed and reverse flag
        /// read from the clip's Resource.
        /// </summary>
        private void InitAudioSegmentCommand(IEnumerable<AddClipContent> segments, string trackId)
        {
            foreach (var clipData in segments)
            {
                var speed = ClipHelper.GetSpeed(clipData.Resource);
                var isReverse = ClipHelper.GetIsReverse(clipData.Resource);
                _audioDeleteCommands.Add(new BasicDeleteAudioCommand(clipData, this.AfterExecCmd));
                // int.Parse throws FormatException if In is not an integer string, which stops the
                // whole command from being constructed.
                _audioAddCommands.Add(new BasicAddAudioCommand(
                    trackId,
                    clipData.RawModel,
                    clipData.BeginTime,
                    int.Parse(clipData.In),
                    clipData.Duration,
                    speed,
                    isReverse,
                    clipData.EffectIds,
                    false,
                    this.AfterExecCmd));
            }
        }

        /// <summary>
        /// Video path. When the selected id is 1, only the segments of the first listed track are
        /// deleted; no track is removed and later tracks keep their ids. Any other id follows the
        /// audio path's pattern: every track from the selected id onward is deleted, and each later
        /// track is recreated with its lock state and its segments moved one id down.
        /// </summary>
        private void InitMediaDeleteCommand()
        {
            int indexNum = _trackId.MediaTrackToInt();
            using TrackLogic trackLogic = new ();
            var mediaTracks = trackLogic.GetAllVideoTrack();
            // Unlike the audio path, this tests the selected id rather than the track count, and
            // treats the first listed track as track 1.
            if (indexNum == 1)
            {
                this.InitMediaTrackDelete(
                    mediaTracks.First().Segments.Select(s => s.Content));

                return;
            }

            // As on the audio path, nextTrackId is the id the next later track moves to, starting
            // at the removed track's id.
            int nextTrackId = indexNum;
            // nextTrackId grows in list order here too, so mediaTracks are expected in ascending
            // id order.
            foreach (var mediaTrackData in mediaTracks)
            {
                int trackId = mediaTrackData.ID.MediaTrackToInt();
                if (trackId < indexNum)
                {
                    continue;
                }
                // Added before the branch, so it covers both the removed track and every later
                // track that is rebuilt.
                _deleteTrackCommands.Add(new DeleteEmptyTrackCommand(mediaTrackData, this.AfterExecCmd));

                if (trackId != indexNum)
                {
                    // A later track: a replacement track is added, and its segments are deleted
                    // and re-added under nextTrackId, so with tracks 1 to 3 and 2 removed, track
                    // 3's segments move to id 2.
                    _addTrackCommands.Add(new AddTrackCommand(this.AfterExecCmd, false, mediaTrackData.IsLocked));
                    this.InitVideoSegmentCommand(
                        mediaTrackData.Segments.Select(t => t.Content),
                        nextTrackId.MediaTrackToString());
                    ++nextTrackId;
                }
                else
                {
                    // The selected track itself: its segments are only deleted, with no re-add.
                    this.InitMediaTrackDelete(
                        mediaTrackData.Segments.Select(s => s.Content));
                }
            }
        }

        /// <summary>
        /// Sorts each segment into the delete list for its material type. A segment is handled only
        /// when its content class matches its type: AddClipContent for video, text and animation,
        /// AddFilterContent for filter, effect and motion, TransitionContent for transition. Any
        /// other pairing or material type gets no command.
        /// </summary>
        private void InitMediaTrackDelete(IEnumerable<ContentBase> segments)
        {
            foreach (var segment in segments)
            {
                switch (segment.RawModel._Type)
                {
                    case MaterialType.Video:
                        if  (segment is AddClipContent videoClip)
                        {
                            _mediaDeleteCommands.Add(
                                new BasicMediaDeleteCommand(videoClip, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Text:
                        if (segment is AddClipContent textClip)
                        {
                            _textDeleteCommands.Add(
                                new BasicDeleteTextCommand(textClip, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Animation:
                        if (segment is AddClipContent animationClip)
                        {
                            _animationDeleteCommands.Add(
                                new BasicDeleteAnimationCommand(animationClip, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Filter:
                        if (segment is AddFilterContent filter)
                        {
                            _filterDeleteCommands.Add(
                                new BasicTrackFilterDeleteCommand(filter, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Effect:
                        if (segment is AddFilterContent effect)
                        {
                            _effectDeleteCommands.Add(
                                new BasicTrackEffectDeleteCommand(effect, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Motion:
                        if (segment is AddFilterContent motion)
                        {
                            _motionDeleteCommands.Add(
                                new BasicTrackMotionDeleteCommand(motion, this.AfterExecCmd));
                        }

                        break;

                    case MaterialType.Transition:
                        if (segment is TransitionContent transition)
                        {
                            _transitionDeleteCommands.Add(
                                new BasicDeleteTransitionCommand(transition, this.AfterExecCmd));
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same type dispatch as InitMediaTrackDelete, but each handled segment also gets
        /// an add command that recreates it on trackId. Execute therefore moves the segment to the
        /// new track and UnExecute moves it back. A segment whose type and content class do not
        /// match gets neither command.
        /// </summary>
        private void InitVideoSegmentCommand(IEnumerable<ContentBase> segments, string trackId)
        {
            foreach (var segment in segments)
            {
                switch (segment.RawModel._Type)
                {
                    case MaterialType.Video:
                        if (segment is AddClipContent videoClip)
                        {
                            // Speed and reverse state come from the clip's Resource, not from
                            // fields on the segment.
                            var speed = ClipHelper.GetSpeed(videoClip.Resource);
                            var isReverse = ClipHelper.GetIsReverse(videoClip.Resource);
                            BasicMediaDeleteCommand basicMediaDeleteCommand = new BasicMediaDeleteCommand(
                                videoClip,
                                this.AfterExecCmd);
                            _mediaDeleteCommands.Add(basicMediaDeleteCommand);
                            // Rebuilds the clip from its raw model, attribute values, begin time,
                            // type, parsed In and Out points and SourceSpeedTotalFrames; int.Parse
                            // throws FormatException on a non-integer In or Out.
                            BasicMediaAddCommand basicMediaAddCommand = new BasicMediaAddCommand(
                                this.AfterExecCmd,
                                videoClip.RawModel,
                                trackId,
                                videoClip.EffectIds,
                                videoClip.AttributeInfo,
                                videoClip.AttributeInfo.Brightness,
                                videoClip.AttributeInfo.Saturation,
                                videoClip.AttributeInfo.Contrast,
                                videoClip.AttributeInfo.LUT3D,
                                videoClip.BeginTime,
                                speed,
                                isReverse,
                                videoClip.Type,
                                int.Parse(videoClip.In),
                                int.Parse(videoClip.Out),
                                videoClip.SourceSpeedTotalFrames);
                            _mediaAddCommands.Add(basicMediaAddCommand);
                        }

                        break;

                    case MaterialType.Text:
                        if (segment is AddClipContent textClip)
                        {
                            BasicDeleteTextCommand basicDeleteTextCommand =
                                new BasicDeleteTextCommand(textClip, this.AfterExecCmd);
                            _textDeleteCommands.Add(basicDeleteTextCommand);
                            // Text and animation adds take the whole content object plus its begin
                            // time and duration.
                            BasicAddTextCommand basicAddTextCommand = new BasicAddTextCommand(
                                textClip,
                                textClip.BeginTime,
                                textClip.Duration,
                                trackId,
                                this.AfterExecCmd);
                            _textAddCommands.Add(basicAddTextCommand);
                        }

                        break;

                    case MaterialType.Animation:
                        if (segment is AddClipContent animationClip)
                        {
                            BasicDeleteAnimationCommand basicDeleteAnimationCommand =
                                new BasicDeleteAnimationCommand(animationClip, this.AfterExecCmd);
                            _animationDeleteCommands.Add(basicDeleteAnimationCommand);
                            BasicAddAnimationCommand basicAddAnimationCommand = new BasicAddAnimationCommand(
                                animationClip,
                                animationClip.BeginTime,
                                animationClip.Duration,
                                trackId,
                                this.AfterExecCmd);
                            _animationAddCommands.Add(basicAddAnimationCommand);
                        }

                        break;

                    case MaterialType.Filter:
                        if (segment is AddFilterContent filter)
                        {
                            BasicTrackFilterDeleteCommand basicTrackFilterDeleteCommand =
                                new BasicTrackFilterDeleteCommand(filter, this.AfterExecCmd);
                            _filterDeleteCommands.Add(basicTrackFilterDeleteCommand);
                            // Filter, effect and motion adds are rebuilt from RawModel, begin time
                            // and duration alone.
                            BasicAddTrackFilterCommand basicAddTrackFilterCommand = new BasicAddTrackFilterCommand(
                                filter.RawModel,
                                trackId,
                                filter.BeginTime,
                                filter.Duration,
                                this.AfterExecCmd);
                            _filterAddCommands.Add(basicAddTrackFilterCommand);
                        }

                        break;

                    case MaterialType.Effect:
                        if (segment is AddFilterContent effect)
                        {
                            BasicTrackEffectDeleteCommand basicTrackEffectDeleteCommand =
                                new BasicTrackEffectDeleteCommand(effect, this.AfterExecCmd);
                            _effectDeleteCommands.Add(basicTrackEffectDeleteCommand);
                            BasicAddTrackEffectCommand basicAddTrackEffectCommand = new BasicAddTrackEffectCommand(
                                effect.RawModel,
                                trackId,
                                effect.BeginTime,
                                effect.Duration,
                                this.AfterExecCmd);
                            _effectAddCommands.Add(basicAddTrackEffectCommand);
                        }

                        break;

                    case MaterialType.Motion:
                        if (segment is AddFilterContent motion)
                        {
                            BasicTrackMotionDeleteCommand basicTrackMotionDeleteCommand =
                                new BasicTrackMotionDeleteCommand(motion, this.AfterExecCmd);
                            _motionDeleteCommands.Add(basicTrackMotionDeleteCommand);
                            BasicAddTrackMotionCommand addTrackMotionCommand = new BasicAddTrackMotionCommand(
                                motion.RawModel,
                                trackId,
                                motion.BeginTime,
                                motion.Duration,
                                this.AfterExecCmd);
                            _motionAddCommands.Add(addTrackMotionCommand);
                        }

                        break;

                    case MaterialType.Transition:
                        if (segment is TransitionContent transition)
                        {
                            BasicDeleteTransitionCommand basicDeleteTransitionCommand =
                                new BasicDeleteTransitionCommand(transition, this.AfterExecCmd);
                            _transitionDeleteCommands.Add(basicDeleteTransitionCommand);
                            // Re-adds the transition by the ids of the two clips it joins, with
                            // its raw model, transition type and TranTime. Execute runs these
                            // after the media adds and UnExecute undoes them first, so a
                            // transition is only on the new track while its clips are.
                            BasicAddTransitionCommand basicAddTransitionCommand = new BasicAddTransitionCommand(
                                transition.ClipAID,
                                transition.ClipBID,
                                trackId,
                                transition.RawModel,
                                transition.TransitionType,
                                transition.TranTime,
                                this.AfterExecCmd,
                                false);
                            _transitionAddCommands.Add(basicAddTransitionCommand);
                        }

                        break;
                }
            }
        }
    }
}
