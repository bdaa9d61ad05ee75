/*
 * Removes empty tracks from a timeline project as one undoable command, and moves the content that
 * is left onto newly numbered tracks. At construction, TrackLogic is read once to take every video
 * track except "Track1" and every audio track except "AudioTrack0". For each group that has at
 * least one empty track, every track in the group gets a delete command. Each non-empty track also
 * gets an add-track command and, for every segment, a delete/add pair that moves the segment to
 * the new track ID. Execute runs the content deletions, then the track deletions, then track
 * creation, then the content re-adds; UnExecute undoes the add side first and the delete side
 * after. AfterExecuteCmd then notifies each sub-command in the matching order and rebuilds the
 * selection from the IDs passed to the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    /// <summary>
    /// Does no editing of its own apart from selection: Execute and UnExecute only put in order the
    /// sub-commands built in InitCommand. Each of Execute, UnExecute, NotifyExecute and
    /// NotifyUnExecute lists the groups explicitly, so a new content kind has to be placed in all
    /// four with a matching order.
    /// </summary>
    class TrackDeleteEmptyCommand : BaseCommand
    {
        /// <summary>
        /// Shared by the video and audio passes: video add-track commands are appended first, then
        /// audio ones, and Execute runs them in that list order before any segment is re-added.
        /// </summary>
        private List<AddTrackCommand> _addTrackCommands;
        private List<BasicAddAnimationCommand> _animationAddCommands;
        /// <summary>
        /// Most per-kind lists are typed as BaseCommand because only Execute, UnExecute and
        /// AfterExecuteCmd are called on their entries; the track lists, the animation add list and
        /// the two track-transition lists keep concrete types.
        /// </summary>
        private List<BaseCommand> _animationDeleteCommands;
        private List<BaseCommand> _audioAddCommands;
        private List<BaseCommand> _audioDeleteCommands;
        /// <summary>
        /// Holds one entry per track in a group that qualifies for cleanup, empty or not; non-empty
        /// tracks are deleted too, and their content is re-created through the add lists.
        /// </summary>
        private List<DeleteEmptyTrackCommand> _deleteTrackCommands;
        /// <summary>
        /// Holds at most one entry per video track that has clips with Normal keyframes; each entry
        /// carries copies of those clips on their original track. Runs first in Execute and last in
        /// UnExecute.
        /// </summary>
        private List<UpdateTrackTransitionCommand> _deleteTrackTransitionCommands;
        private List<BaseCommand> _filterAddCommands;
        private List<BaseCommand> _filterDeleteCommands;
        private List<BaseCommand> _effectAddCommands;
        private List<BaseCommand> _effectDeleteCommands;
        private List<BaseCommand> _mediaAddCommands;
        private List<BaseCommand> _mediaDeleteCommands;
        private List<BaseCommand> _motionAddCommands;
        private List<BaseCommand> _motionDeleteCommands;
        private List<BaseCommand> _textAddCommands;
        private List<BaseCommand> _textDeleteCommands;
        private List<BaseCommand> _transitionAddCommands;
        private List<BaseCommand> _transitionDeleteCommands;
        /// <summary>
        /// Counterpart of _deleteTrackTransitionCommands, built from copies re-targeted to the new
        /// track ID; runs last in Execute and first in UnExecute.
        /// </summary>
        private List<UpdateTrackTransitionCommand> _addTrackTransitionCommands;
        /// <summary>
        /// Maps an original video segment ID to the add command that re-creates it, so that after
        /// Execute the selection can switch to the re-created content. Entries are written through
        /// the indexer, so a repeated ID keeps the last command. Audio segments are not recorded
        /// here.
        /// </summary>
        private Dictionary<string, BaseCommand> _dicAddCommand = new Dictionary<string, BaseCommand>();
        /// <summary>
        /// Maps an original video segment ID to its original ContentBase, not to a command; it is
        /// read after UnExecute to select the restored items again. Audio segments are not recorded
        /// here.
        /// </summary>
        private Dictionary<string, ContentBase> _dicDeleteCommand = new Dictionary<string, ContentBase>();
        /// <summary>
        /// IDs that were selected when the command was created; after every run they are matched
        /// against both dictionaries and against Track1 to rebuild the selection.
        /// </summary>
        private string[] _selectedTrackItemsIds;

        /// <summary>
        /// Every sub-command is built here from the project state at construction time, so Execute
        /// and UnExecute replay that state instead of reading the tracks again.
        /// </summary>
        public TrackDeleteEmptyCommand(string[] selectedTrackItemsIds, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _selectedTrackItemsIds = selectedTrackItemsIds;

            InitCommand();
        }

        /// <summary>
        /// Runs after Execute or UnExecute. It refreshes the project, lets each sub-command run its
        /// own follow-up in the order the sub-commands ran, and then rebuilds the selection.
        /// Because the method is async void, callers cannot await the selection update or catch its
        /// exceptions.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            // CurrentCmdExecuteType was set by whichever of Execute or UnExecute ran last, and it
            // decides which notification order is used.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                NotifyExecute();
            }
            else
            {
                NotifyUnExecute();
            }

            // Called after all sub-command notifications have been issued, so the selection event
            // comes after them.
            await SetSelectionAndUpdateEdit();
        }

        /// <summary>
        /// Calls AfterExecuteCmd on each sub-command in exactly the order Execute ran them; the two
        /// sets of loops have to stay aligned group for group.
        /// </summary>
        private void NotifyExecute()
        {

            foreach (var cmd in _deleteTrackTransitionCommands)
            {
                cmd.AfterExecuteCmd();
            }

            foreach (var cmd in _transitionDeleteCommands)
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

            foreach (var cmd in _audioDeleteCommands)
            {
                cmd.AfterExecuteCmd();
            }

            // Track-level notifications sit between the delete groups and the add groups, as they
            // do in Execute.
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

            foreach (var cmd in _effectAddCommands)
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

            foreach (var cmd in _addTrackTransitionCommands)
            {
                cmd.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// Follows UnExecute's loop order group for group. That order is not simply NotifyExecute
        /// reversed: here, for example, transition deletions come after motion.
        /// </summary>
        private void NotifyUnExecute()
        {
            foreach (var cmd in _addTrackTransitionCommands)
            {
                cmd.AfterExecuteCmd();
            }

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

            foreach (var cmd in _deleteTrackTransitionCommands)
            {
                cmd.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// Applies the stored commands in phases. Content deletions run first, starting with track
        /// transitions and transitions, then track deletions, then track creation, then content
        /// re-adds aimed at the new track IDs, and the track-transition update comes last. The
        /// model returned by each sub-command is merged into one CommandModel. When neither group
        /// qualified, every list is empty and the returned model has nothing merged into it.
        /// </summary>
        public override CommandModel Execute()
        {
            // Recorded before anything runs, so AfterExecuteCmd and SetSelectionAndUpdateEdit can
            // tell which direction ran.
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmdModel = new CommandModel();
            // The source-side keyframe copies are applied before any clip is deleted.
            foreach (var cmd in _deleteTrackTransitionCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _transitionDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _mediaDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _textDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _animationDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _filterDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _effectDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _motionDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _audioDeleteCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            // Tracks are deleted only after all of the content delete commands have run.
            foreach (var cmd in _deleteTrackCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            // New tracks are created before any segment add command that targets the new IDs.
            foreach (var cmd in _addTrackCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _mediaAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _textAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _animationAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _filterAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _effectAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _motionAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            // Transition add commands run after the media add commands of the same run; each one
            // carries the ClipAID and ClipBID of the original transition.
            foreach (var cmd in _transitionAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in _audioAddCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            // The destination-side keyframe copies, already re-targeted to the new track IDs, are
            // applied last.
            foreach (var cmd in _addTrackTransitionCommands)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            return cmdModel;
        }

        /// <summary>
        /// Undoes the add side first: the destination track-transition update, the re-added content
        /// and the created tracks. It then undoes the delete side: the deleted tracks, then their
        /// content, and last the source track-transition update. Returns the merged model of all
        /// sub-commands.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmdModel = new CommandModel();
            foreach (var cmd in _addTrackTransitionCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _transitionAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _mediaAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _textAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _animationAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _filterAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _effectAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _motionAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _audioAddCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            // Created tracks are removed only after the content re-added to them has been undone.
            foreach (var cmd in _addTrackCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            // Track deletions are undone before any content deletion is undone.
            foreach (var cmd in _deleteTrackCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _mediaDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _textDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _animationDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _filterDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _effectDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _motionDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _transitionDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            foreach (var cmd in _audioDeleteCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            // The source-side keyframe update is undone last, after the clip deletions have been
            // undone.
            foreach (var cmd in _deleteTrackTransitionCommands)
            {
                cmdModel.Combine(cmd.UnExecute(), true);
            }

            return cmdModel;
        }

        /// <summary>
        /// The two track-level lists are created here because the video pass and the audio pass
        /// both append to them; each helper creates its own per-kind lists.
        /// </summary>
        private void InitCommand()
        {
            _deleteTrackCommands = new List<DeleteEmptyTrackCommand>();
            _addTrackCommands = new List<AddTrackCommand>();
            // Only the track lists are read here; each helper opens and disposes a TrackLogic of
            // its own.
            using (var logic = new TrackLogic())
            {
                var videoTracks = logic.GetAllVideoTrack();
                // Track1 is kept out of the video pass, so this command neither deletes nor
                // renumbers it; it is searched separately when the selection is rebuilt.
                videoTracks.RemoveAll(t => t.ID == "Track1");

                InitDeleteAddVideoTrackCommand(videoTracks);

                var audioTracks = logic.GetAllAudioTrack();
                // AudioTrack0 is likewise kept out of the audio pass.
                audioTracks.RemoveAll(t => t.ID == "AudioTrack0");

                InitDeleteAddAudioTrackCommand(audioTracks);
            }
        }

        /// <summary>
        /// Same scheme as the video pass, applied to audio. If any listed audio track is empty,
        /// every listed track is deleted, and each non-empty one is re-created with its audio clips
        /// moved to the next audio track number.
        /// </summary>
        private void InitDeleteAddAudioTrackCommand(List<TrackContent> tracks)
        {
            // Created before the early return, so Execute and the notify passes can iterate these
            // lists even when no audio track is deleted.
            _audioAddCommands = new List<BaseCommand>();
            _audioDeleteCommands = new List<BaseCommand>();

            // Example: tracks A (clips) and B (clips), with neither empty, produce no commands.
            // Non-empty audio tracks are touched only when at least one empty audio track sits
            // beside them.
            if (CanDeleteEmptyAudioTrack(tracks)==false)
            {
                return;
            }

            // New audio track numbers start at 1, after the kept "AudioTrack0". This also holds
            // when every listed audio track is empty.
            var trackCount = 1;
            if (tracks.All(s => s.Segments.Count == 0))
            {
                trackCount = 1;
                tracks.RemoveAll(s => s.ID == "AudioTrack0");
            }

            using (var logic = new TrackLogic())
            {
                foreach (var track in tracks)
                {
                    // The ID is taken before trackCount is raised, so the nth non-empty track gets
                    // the number start+n-1. Example: start 1, tracks A(clips), B(empty), C(clips)
                    // gives A→1 and C→2. The ID computed for B is not used, because B has no
                    // segments.
                    var trackId = logic.GetAudioTrackId(trackCount);
                    // The segments are read from TrackLogic by track ID, not from track.Segments.
                    var clipContents = logic.GetAudioSegments(track.ID);
                    if (clipContents.Any())
                    {
                        // The true flag matches the one given to DeleteEmptyTrackCommand below for
                        // audio tracks, where the video pass uses false; the locked state is
                        // carried over. No track ID is passed here; only the segment commands
                        // carry trackId.
                        _addTrackCommands.Add(new AddTrackCommand(AfterExecCmd,true,track.IsLocked));
                        trackCount++;
                    }

                    // For an empty track there are no segments, so nothing is added.
                    InitAudioSegmentCommand(clipContents, trackId);

                    // Every listed track is deleted, empty or not; a non-empty one lives on only
                    // as the track added above.
                    _deleteTrackCommands.Add(new DeleteEmptyTrackCommand(track, AfterExecCmd, true));
                }
            }
        }

        /// <summary>
        /// 是否有音频轨道可以删除
        /// </summary>
        private bool CanDeleteEmptyAudioTrack(List<TrackContent> tracks)
        {
            // Returns true at the first track with no audio segments. An empty list returns false,
            // which leaves all audio lists empty.
            using (var logic = new TrackLogic())
            {
                foreach (var track in tracks)
                {
                    var clipContents = logic.GetAudioSegments(track.ID);
                    if (!clipContents.Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one delete command and one add command for each AddClipContent segment. The add
        /// keeps the begin time, In point, duration, speed, reverse flag and effect IDs, but places
        /// the clip on trackId. Segments of other content classes get no commands. In goes through
        /// int.Parse, so non-numeric text throws FormatException while the command is being built.
        /// </summary>
        private void InitAudioSegmentCommand(IEnumerable<ContentBase> segments, string trackId)
        {
            foreach (var segment in segments)
            {
                if (segment is AddClipContent mediaContent)
                {
                    var speed = ClipHelper.GetSpeed(mediaContent.Resource);
                    var isReverse = ClipHelper.GetIsReverse(mediaContent.Resource);
                    _audioDeleteCommands.Add(new BasicDeleteAudioCommand(mediaContent, AfterExecCmd));
                    _audioAddCommands.Add(new BasicAddAudioCommand(trackId , mediaContent.RawModel,
                        mediaContent.BeginTime, int.Parse(mediaContent.In), mediaContent.Duration,
                        speed, isReverse, mediaContent.EffectIds, false, AfterExecCmd));
                }
            }
        }

        /// <summary>
        /// Creates all the video-side lists, then checks whether any listed video track is empty.
        /// If one is, it schedules every listed track for deletion and the non-empty ones for
        /// re-creation. Example: T_a (3 clips), T_b (empty), T_c (1 clip). T_a's content gets the
        /// ID GetVideoTrackId returns for 2, and T_c's content gets the one for 3. The result is
        /// three track deletions and two track additions.
        /// </summary>
        private void InitDeleteAddVideoTrackCommand(List<TrackContent> tracks)
        {
            _mediaDeleteCommands = new List<BaseCommand>();
            _textDeleteCommands = new List<BaseCommand>();
            _animationDeleteCommands = new List<BaseCommand>();
            _filterDeleteCommands = new List<BaseCommand>();
            _effectDeleteCommands = new List<BaseCommand>();
            _motionDeleteCommands = new List<BaseCommand>();
            _transitionDeleteCommands = new List<BaseCommand>();
            _deleteTrackTransitionCommands = new List<UpdateTrackTransitionCommand>();

            _mediaAddCommands = new List<BaseCommand>();
            _textAddCommands = new List<BaseCommand>();
            _animationAddCommands = new List<BasicAddAnimationCommand>();
            _filterAddCommands = new List<BaseCommand>();
            _effectAddCommands = new List<BaseCommand>();
            _motionAddCommands = new List<BaseCommand>();
            _transitionAddCommands = new List<BaseCommand>();
            _addTrackTransitionCommands = new List<UpdateTrackTransitionCommand>();

            // An empty list, or a list with no empty track, returns here with every video list
            // empty but non-null.
            if (CanDeleteEmptyVideoTrack(tracks) == false)
            {
                return;
            }

            // Video numbering starts at 2, where audio numbering starts at 1; the number goes up
            // only for non-empty tracks.
            var trackCount = 2;
            using (var logic = new TrackLogic())
            {
                foreach (var track in tracks)
                {
                    var trackId = logic.GetVideoTrackId(trackCount);
                    // Materialized with ToList so the segments can be tested with Any and then
                    // enumerated again without querying a second time.
                    var clipContents = logic.GetSegments(track.ID).ToList();
                    if (clipContents.Any())
                    {
                        // The false flag matches the one given to DeleteEmptyTrackCommand for
                        // video tracks; the locked state is carried over to the new track.
                        _addTrackCommands.Add(new AddTrackCommand(AfterExecCmd, false, track.IsLocked));
                        trackCount++;
                    }

                    InitVideoSegmentCommand(clipContents, trackId);

                    _deleteTrackCommands.Add(new DeleteEmptyTrackCommand(track, AfterExecCmd, false));
                }
            }
        }

        /// <summary>
        /// 是否有视频轨道可以删除
        /// </summary>
        private bool CanDeleteEmptyVideoTrack(List<TrackContent> tracks)
        {
            // Same test as the audio variant but uses GetSegments: returns true at the first track
            // with no segments, and false for an empty list.
            using (var logic = new TrackLogic())
            {
                foreach (var track in tracks)
                {
                    var clipContents = logic.GetSegments(track.ID);
                    if (!clipContents.Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sorts one track's segments by material type. For each recognised kind it builds a delete
        /// command on the original content and an add command targeting trackId, and records both
        /// in the selection dictionaries. A segment whose type has no case here, or whose runtime
        /// class does not match its case, is skipped. Media clips with Normal keyframes also feed
        /// the two track-transition batches that are built after the loop.
        /// </summary>
        private void InitVideoSegmentCommand(IEnumerable<ContentBase> segments, string trackId)
        {
            var srcTrackTransitions = new List<UpdateTrackTransitionEntity>();
            var destTrackTransitions = new List<UpdateTrackTransitionEntity>();

            foreach (var segment in segments)
            {
                // The type comes from RawModel._Type. The is-pattern inside each case then checks
                // the content class: AddClipContent for media, text and animation,
                // AddFilterContent for filter, effect and motion, and TransitionContent for
                // transitions.
                switch (segment.RawModel._Type)
                {
                    case MaterialType.Media:
                        if (segment is AddClipContent mediaContent)
                        {
                            var speed = ClipHelper.GetSpeed(mediaContent.Resource);
                            var isReverse = ClipHelper.GetIsReverse(mediaContent.Resource);

                             var basicMediaDeleteCommand = new BasicMediaDeleteCommand(mediaContent, AfterExecCmd);
                            // Keyed by the original segment ID, so after UnExecute the same
                            // selected ID finds the original content again.
                            _dicDeleteCommand[segment.ID] = segment;
                            _mediaDeleteCommands.Add(basicMediaDeleteCommand);

                            // Carries the colour attributes, speed, reverse flag, type, In and Out
                            // points and SourceSpeedTotalFrames. In and Out go through int.Parse,
                            // so non-numeric text throws while the command is being built.
                            var basicMediaAddCommand = new BasicMediaAddCommand(AfterExecCmd, mediaContent.RawModel,
                                trackId, mediaContent.EffectIds, mediaContent.AttributeInfo,
                                mediaContent.AttributeInfo.Brightness, mediaContent.AttributeInfo.Saturation,
                                mediaContent.AttributeInfo.Contrast, mediaContent.AttributeInfo.LUT3D,
                                mediaContent.BeginTime, speed, isReverse,
                                mediaContent.Type, int.Parse(mediaContent.In), int.Parse(mediaContent.Out),
                                mediaContent.SourceSpeedTotalFrames);
                            _mediaAddCommands.Add(basicMediaAddCommand);
                            // Keyed by the original ID, so SetSelectionAndUpdateEdit can map a
                            // selected ID to the Media exposed by this command.
                            _dicAddCommand[mediaContent.ID] = basicMediaAddCommand;

                            // Only clips with at least one Normal keyframe get track-transition
                            // entries; other clips are moved without them.
                            if (mediaContent.KeyFrameBaseEntities.Any(s => s.KeyFrameType == KeyFrameType.Normal))
                            {
                                // Source entry: a copy of the clip on its original track, with no
                                // destination.
                                var srcMediaContent = new UpdateTrackTransitionEntity
                                {
                                    SrcClipContent = mediaContent.DeepCopyClipContent(),
                                    DestClipContent = null
                                };
                                srcTrackTransitions.Add(srcMediaContent);

                                var destMediaContent = new UpdateTrackTransitionEntity
                                {
                                    SrcClipContent = null,
                                    DestClipContent = mediaContent.DeepCopyClipContent()
                                };
                                // Only the destination copy is re-targeted, so the source copy
                                // keeps the original TrackID that names the track of the
                                // source-side command.
                                destMediaContent.DestClipContent.TrackID = trackId;
                                destTrackTransitions.Add(destMediaContent);
                            }
                        }

                        break;
                    case MaterialType.Text:
                        if (segment is AddClipContent textContent)
                        {
                            var basicTextDeleteCommand = new BasicDeleteTextCommand(textContent, AfterExecCmd);
                            _dicDeleteCommand[segment.ID] = segment;
                            _textDeleteCommands.Add(basicTextDeleteCommand);

                            var basicTextAddCommand = new BasicAddTextCommand(textContent, textContent.BeginTime,
                                textContent.Duration, trackId, AfterExecCmd);
                            _textAddCommands.Add(basicTextAddCommand);
                            _dicAddCommand[textContent.ID] = basicTextAddCommand;
                        }

                        break;
                    case MaterialType.Animation:
                        if (segment is AddClipContent animationContent)
                        {
                            var basicAnimationDeleteCommand =
                                new BasicDeleteAnimationCommand(animationContent, AfterExecCmd);
                            _dicDeleteCommand[segment.ID] = segment;
                            _animationDeleteCommands.Add(basicAnimationDeleteCommand);

                            var basicAnimationAddCommand = new BasicAddAnimationCommand(animationContent,
                                animationContent.BeginTime, animationContent.Duration, trackId, AfterExecCmd);
                            _animationAddCommands.Add(basicAnimationAddCommand);
                            _dicAddCommand[animationContent.ID] = basicAnimationAddCommand;
                        }

                        break;
                    case MaterialType.Filter:
                        if (segment is AddFilterContent filterContent)
                        {
                            var basicFilterDeleteCommand = new BasicTrackFilterDeleteCommand(filterContent, AfterExecCmd);
                            _dicDeleteCommand[segment.ID] = segment;
                            _filterDeleteCommands.Add(basicFilterDeleteCommand);

                            var basiceTrackFilterAddCommand = new BasicAddTrackFilterCommand(filterContent.RawModel,
                                       trackId, filterContent.BeginTime, filterContent.Duration, AfterExecCmd);
                            _filterAddCommands.Add(basiceTrackFilterAddCommand);
                            _dicAddCommand[filterContent.ID] = basiceTrackFilterAddCommand;
                        }
                            break;
                    case MaterialType.Effect:
                            if (segment is AddFilterContent effectContent)
                            {
                                var basicTrackEffectDeleteCommand = new BasicTrackEffectDeleteCommand(effectContent, AfterExecCmd);
                                _dicDeleteCommand[segment.ID] = segment;
                                _effectDeleteCommands.Add(basicTrackEffectDeleteCommand);

                                var basicTrackEffectAddCommand = new BasicAddTrackEffectCommand(effectContent.RawModel,
                                                             trackId, effectContent.BeginTime, effectContent.Duration, AfterExecCmd);
                                _effectAddCommands.Add(basicTrackEffectAddCommand);
                                _dicAddCommand[effectContent.ID] = basicTrackEffectAddCommand;
                            }
                        break;
                    case MaterialType.Motion:
                        if (segment is AddFilterContent motionContent)
                        {
                            var basicTrackMotionDeleteCommand = new BasicTrackMotionDeleteCommand(motionContent, AfterExecCmd);
                            _dicDeleteCommand[segment.ID] = segment;
                            _motionDeleteCommands.Add(basicTrackMotionDeleteCommand);

                            var basicTrackMotionAddCommand = new BasicAddTrackMotionCommand(motionContent.RawModel,
                                                         trackId, motionContent.BeginTime, motionContent.Duration, AfterExecCmd);
                            _motionAddCommands.Add(basicTrackMotionAddCommand);
                            _dicAddCommand[motionContent.ID] = basicTrackMotionAddCommand;
                        }
                        break;
                    case MaterialType.Transition:
                        if (segment is TransitionContent transitionContent)
                        {
                            var basicTransitionDeleteCommand = new BasicDeleteTransitionCommand(transitionContent, AfterExecCmd);
                            _dicDeleteCommand[segment.ID] = segment;
                            _transitionDeleteCommands.Add(basicTransitionDeleteCommand);

                            // The new transition keeps the original ClipAID, ClipBID, RawModel,
                            // TransitionType and TranTime, placed on trackId.
                            var basicTransitionAddCommand = new BasicAddTransitionCommand(transitionContent.ClipAID, transitionContent.ClipBID, trackId,
                                                         transitionContent.RawModel, transitionContent.TransitionType, transitionContent.TranTime, AfterExecCmd, false);
                            _transitionAddCommands.Add(basicTransitionAddCommand);
                            _dicAddCommand[transitionContent.ID] = basicTransitionAddCommand;
                        }
                        break;
                }
            }

            if (srcTrackTransitions.Any())
            {
                // The first entry's TrackID names the track for the whole batch, and every entry
                // here comes from the segments of a single call. The null-conditional never
                // applies, because the list is non-empty at this point.
                var srcUpdateTrackTransitionCommand = new UpdateTrackTransitionCommand(srcTrackTransitions.FirstOrDefault()?.SrcClipContent.TrackID, srcTrackTransitions, AfterExecCmd);
                _deleteTrackTransitionCommands.Add(srcUpdateTrackTransitionCommand);
            }
            if (destTrackTransitions.Any())
            {
                // Built from the re-targeted copies, so its track ID is the new trackId.
                var destUpdateTrackTransitionCommand = new UpdateTrackTransitionCommand(destTrackTransitions.FirstOrDefault()?.DestClipContent.TrackID, destTrackTransitions, AfterExecCmd);
                _addTrackTransitionCommands.Add(destUpdateTrackTransitionCommand);
            }

        }

        /// <summary>
        /// Rebuilds Selections from the IDs given to the constructor. After Execute, each ID is
        /// looked up in _dicAddCommand and mapped to the content that add command exposes. After
        /// UnExecute, it is looked up in _dicDeleteCommand to get the original content. Audio clip
        /// IDs are in neither dictionary. Every ID is also searched on Track1. The collected items
        /// go to the property editor, and then a SetSelections event is raised.
        /// </summary>
        private async Task SetSelectionAndUpdateEdit()
        {
            // Cleared first, so the earlier selection is replaced even when no ID matches.
            Selections.Clear();
            var datas = new List<PropertyEditEntity>();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                foreach (var selectedTrackItemsId in _selectedTrackItemsIds)
                {
                    ContentBase data = null;
                    // An ID missing from the map, or mapped to a command type not checked below,
                    // leaves data null and is skipped.
                    if (_dicAddCommand.TryGetValue(selectedTrackItemsId, out var addCommand))
                    {
                        if (addCommand is BasicMediaAddCommand mediaAdd)
                        {
                            data = mediaAdd.Media;
                        }
                        else if (addCommand is BasicAddTextCommand textAdd)
                        {
                            data = textAdd.Text;
                        }
                        else if (addCommand is BasicAddAnimationCommand addAnimationCommand)
                        {
                            data = addAnimationCommand.Animation;
                        }
                        else if (addCommand is BasicAddTrackFilterCommand addFilterCommand)
                        {
                            data = addFilterCommand.FilterContent;
                        }
                        else if (addCommand is BasicAddTrackEffectCommand addEffectCommand)
                        {
                            data = addEffectCommand.FilterContent;
                        }
                        else if (addCommand is BasicAddTrackMotionCommand addMotionCommand)
                        {
                            data = addMotionCommand.FilterContent;
                        }
                        else if (addCommand is BasicAddTransitionCommand addTransitionCommand)
                        {
                            data = addTransitionCommand.Transition;
                        }
                    }

                    if (data != null)
                    {
                        datas.Add(new PropertyEditEntity(data));
                        Selections.Add(new SelectedOperEntity(data));
                    }
                }
            }
            else
            {
                foreach (var selectedTrackItemsId in _selectedTrackItemsIds)
                {
                    if (_dicDeleteCommand.TryGetValue(selectedTrackItemsId, out var data))
                    {
                        datas.Add(new PropertyEditEntity(data));
                        Selections.Add(new SelectedOperEntity(data));
                    }
                }
            }

            // Track1 is left out of the rebuild, so its items cannot be reached through the
            // dictionaries; selected IDs on it are looked up here instead, after the moved items.
            using (var trackLogic = new TrackLogic())
            {
                foreach (var selectedTrackItemsId in _selectedTrackItemsIds)
                {
                    var data = trackLogic.FindClip(selectedTrackItemsId, "Track1");
                    if (data != null)
                    {
                        datas.Add(new PropertyEditEntity(data));
                        Selections.Add(new SelectedOperEntity(data));
                    }
                }
            }

            // Awaited before the selection event is raised, so the property editor holds the new
            // items first.
            await UpdatePropertyEdit(datas, true);

            // Selections itself, as just filled above, is passed as EventData.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SetSelections,
                EventData = Selections
            });
        }
    }
}
