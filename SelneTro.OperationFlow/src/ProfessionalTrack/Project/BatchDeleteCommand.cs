/*
 * Deletes a batch of timeline clips as one undoable command by sorting them by element type and
 * track into sub-commands for the main track, other media, text, animation, audio, filter, effect,
 * motion and transitions. The constructor builds every sub-command up front, reading the current
 * project state before anything is removed; transitions are gathered first because the main-track
 * command receives that list. Execute and UnExecute merge each sub-command's result into one
 * CommandModel, and AfterExecuteCmd then refreshes the project, forwards to each sub-command,
 * reseeks the preview and rebuilds selection and property editing. After an undo, the deleted
 * items become the selection again.
 */
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TimeLineItemType = SelneTro.Models.Model.EnumType.TimeLineItemType;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    public class BatchDeleteCommand : BaseCommand
    {
        /// <summary>
        /// Caller's list, held as given and read by every Init method; only ID, ElementType and
        /// TrackId of each entry are used.
        /// </summary>
        readonly List<DeleteClipEntity> _deleteClips;
        /// <summary>
        /// Contents of the deleted clips, looked up by ID at construction; after an undo they are
        /// reselected and sent to property editing.
        /// </summary>
        private IList<ContentBase> _delContentBases;

        /// <summary>
        /// Every transition to delete, both explicitly chosen ones and those attached to deleted
        /// video or picture clips; also handed to the main-track command.
        /// </summary>
        private List<TransitionContent> _lstDeleteTransitionContents;
        private AnimationDeleteCommand _animationDeleteCommand;
        private BatchMediaDeleteCommand _batchMedisDeleteCommand;
        private BatchDeleteAudioCommand _deleteAudioCommand;
        private DeleteTrackFilterCommand _deleteFilterCommand;
        private DeleteTrackEffectCommand _deleteEffectCommand;
        private DeleteTrackMotionCommand _deleteMotionCommand;
        private List<BasicDeleteTransitionCommand> _lstDeleteTransitionCommands;
        private MainTrackBatchDeleteCommand _mainTrackBatchDeleteCommand;
        private  TextDeleteCommand _textDeleteCommand;
        /// <summary>
        /// Playhead frame at construction; AfterExecuteCmd clamps it to the project's current
        /// length before seeking.
        /// </summary>
        private readonly int _currentFrameIndex;

        /// <summary>
        /// Read once at construction and passed only to the main-track command.
        /// </summary>
        private bool _sliceRelational;

        /// <summary>
        /// All lookups and sub-command creation happen here, so the clip contents are captured
        /// while they still exist in the project.
        /// </summary>
        public BatchDeleteCommand(List<DeleteClipEntity> deleteClips, int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _currentFrameIndex = currentFrameIndex;
            _deleteClips = deleteClips;
            InitCommand();
        }


        /// <summary>
        /// Set by each Init method that creates a sub-command and by explicitly selected
        /// transitions; transitions found only next to deleted clips do not set it.
        /// </summary>
        public bool HasCommand { get; private set; } = false;

        /// <summary>
        /// Runs after either direction; the sub-command hooks run in a fixed order, followed by a
        /// seek, selection, edit view and property updates.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _mainTrackBatchDeleteCommand?.AfterExecuteCmd();
            _batchMedisDeleteCommand?.AfterExecuteCmd();
            _textDeleteCommand?.AfterExecuteCmd();
            _animationDeleteCommand?.AfterExecuteCmd();
            _deleteAudioCommand?.AfterExecuteCmd();
            _deleteFilterCommand?.AfterExecuteCmd();
            _deleteEffectCommand?.AfterExecuteCmd();
            _deleteMotionCommand?.AfterExecuteCmd();
            _lstDeleteTransitionCommands?.ForEach(t =>
            {
                t.AfterExecuteCmd();
            });
            int maxTime = 0;
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Track.TrackLogic trackLogic = new ProjectService.ProfessionalTrack.Logic.Track.TrackLogic())
            {
                maxTime = trackLogic.GetMaxTime();
            }
            // The project may have shrunk, so the saved frame is capped, e.g. maxTime 300 with
            // _currentFrameIndex 450 seeks to 300, while 120 stays 120.
            var currentFameIndex = Math.Min(maxTime, _currentFrameIndex);
            PreviewSeek(currentFameIndex, true, null);
            await SetSelection();
            // Only video, animation and picture selections can open the preview editor.
            var dataModels = Selections.Where(t => t.ElementType == TimeLineItemType.VIDEO || t.ElementType == TimeLineItemType.ANIMATION || t.ElementType == TimeLineItemType.PICTURE).ToList();
            // An edit target exists only when exactly one item is selected and it is one of those
            // types; after Execute the selection is empty, so editId is null.
            var editId = Selections.Count == 1 ? dataModels.FirstOrDefault()?.Element?.ID : null;
            await SwitchPlayEditView(false);
            await UpdatePreviewEdit(currentFameIndex, editId, false, true);
            await NotifyPropertyEdit();
        }

        public override void AfterCPPCmd(string msg)
        {
        }
        public override CommandModel Execute()
        {
            // Recorded so SetSelection and NotifyPropertyEdit, called later from AfterExecuteCmd,
            // know whether to restore the deleted items.
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // Transitions are removed before any clip here, while UnExecute restores them only
            // after the main-track, media, text and animation clips.
            _lstDeleteTransitionCommands?.ForEach(t =>
            {
                stCmd.Combine(t.Execute(), true);
            });
            // A sub-command that was never created passes null to Combine through the
            // null-conditional call.
            stCmd.Combine(_mainTrackBatchDeleteCommand?.Execute(), true);
            stCmd.Combine(_batchMedisDeleteCommand?.Execute(), true);
            stCmd.Combine(_textDeleteCommand?.Execute(), true);
            stCmd.Combine(_animationDeleteCommand?.Execute(), true);
            stCmd.Combine(_deleteAudioCommand?.Execute(), true);
            stCmd.Combine(_deleteFilterCommand?.Execute(), true);
            stCmd.Combine(_deleteEffectCommand?.Execute(), true);
            stCmd.Combine(_deleteMotionCommand?.Execute(), true);
            // The placeholder step is appended last in both Execute and UnExecute.
            stCmd.Combine(AppendPlaceholder(), true);
            return stCmd;
        }
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Main-track clips are restored first, then media, text and animation, before
            // transitions and the remaining track types.
            stCmd.Combine(_mainTrackBatchDeleteCommand?.UnExecute(), true);
            stCmd.Combine(_batchMedisDeleteCommand?.UnExecute(), true);
            stCmd.Combine(_textDeleteCommand?.UnExecute(), true);
            stCmd.Combine(_animationDeleteCommand?.UnExecute(), true);
            _lstDeleteTransitionCommands?.ForEach(t =>
            {
                stCmd.Combine(t.UnExecute(), true);
            });
            stCmd.Combine(_deleteAudioCommand?.UnExecute(), true);
            stCmd.Combine(_deleteFilterCommand?.UnExecute(), true);
            stCmd.Combine(_deleteEffectCommand?.UnExecute(), true);
            stCmd.Combine(_deleteMotionCommand?.UnExecute(), true);
            stCmd.Combine(AppendPlaceholder(), true);
            return stCmd;
        }

        private void InitCommand()
        {
            // Transitions must be handled before InitMainTrackDelete, because the main-track
            // command is built with _lstDeleteTransitionContents.
            _sliceRelational =  Unitity.GetSliceRelational();
            HandleDeleteTransition();
            InitMainTrackDelete();
            InitMediaDelete();
            InitTextDelete();
            InitAnimationDelete();
            InitAudioDelete();
            InitFilterDelete();
            InitEffectDelete();
            InitMotionDelete();
            // Runs last and captures the contents of every deleted clip regardless of type, for
            // reselection after an undo.
            FindAllClipContent();
        }
        private void FindAllClipContent()
        {
            // IDs of all entries, whatever their type or track.
            var ids = _deleteClips.Select(s => s.ID).ToArray();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Track.TrackLogic trackLogic = new ProjectService.ProfessionalTrack.Logic.Track.TrackLogic())
            {
                _delContentBases = trackLogic.GetClipContentList(ids);
            }
        }
        private void InitMainTrackDelete()
        {
            // Only video and picture clips on "Track1" go to the main-track command.
            var clips = _deleteClips.Where(t => (t.ElementType == TimeLineItemType.VIDEO || t.ElementType == TimeLineItemType.PICTURE) && t.TrackId == "Track1");
            // IDs of every clip deleted from any track other than "Track1", of any type, passed
            // along to the main-track command.
            var ripple = _deleteClips.Where(t => t.TrackId != "Track1").Select(t => t.ID).ToList();
            var mainClips = new List<AddClipContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Media.MediaLogic mediaLogic = new ProjectService.ProfessionalTrack.Logic.Media.MediaLogic())
            {
                foreach (var clip in clips)
                {

                    // Looked up by ID alone; clips not found are skipped, and if none are found no
                    // main-track command is created.
                    var mainClip = mediaLogic.FindMainTrackClip(clip.ID);
                    if (mainClip != null)
                        mainClips.Add(mainClip);
                }
            }
            if (mainClips.Count > 0)
            {
                HasCommand = true;
                _mainTrackBatchDeleteCommand = new MainTrackBatchDeleteCommand(mainClips, _lstDeleteTransitionContents, _sliceRelational, AfterExecCmd, ripple);
            }
        }

        private void InitMediaDelete()
        {
            // Video clips off "Track1"; video on "Track1" goes to the main-track command instead.
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.VIDEO && t.TrackId != "Track1");
            var contents = new List<AddClipContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Media.MediaLogic mediaLogic = new ProjectService.ProfessionalTrack.Logic.Media.MediaLogic())
            {
                foreach (var clip in clips)
                {
                    // Looked up by ID and track; a null result is dropped.
                    var content = mediaLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _batchMedisDeleteCommand = new BatchMediaDeleteCommand(contents, AfterExecCmd);
            }

        }
        private void InitTextDelete()
        {
            // Picture clips off "Track1" are looked up through TextLogic and deleted by the text
            // command.
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.PICTURE && t.TrackId != "Track1");
            var contents = new List<AddClipContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Text.TextLogic textLogic = new ProjectService.ProfessionalTrack.Logic.Text.TextLogic())
            {
                foreach (var clip in clips)
                {
                    var content = textLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _textDeleteCommand = new TextDeleteCommand(contents, AfterExecCmd);
            }

        }
        private void InitAnimationDelete()
        {
            // Animation clips are taken from every track, "Track1" included.
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.ANIMATION);
            var contents = new List<AddClipContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Animation.AnimationLogic animationLogic = new ProjectService.ProfessionalTrack.Logic.Animation.AnimationLogic())
            {
                foreach (var clip in clips)
                {
                    // Clips that TextLogic or AnimationLogic cannot find are left out of the
                    // command.
                    var content = animationLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _animationDeleteCommand = new AnimationDeleteCommand(contents, AfterExecCmd);
            }
        }

        private void InitAudioDelete()
        {
            // Audio clips from any track; a missing content is dropped and no command is created
            // when none remain.
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.AUDIO);
            var contents = new List<AddClipContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Audio.AudioLogic audioLogic = new ProjectService.ProfessionalTrack.Logic.Audio.AudioLogic())
            {
                foreach (var clip in clips)
                {
                    var content = audioLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _deleteAudioCommand = new BatchDeleteAudioCommand(contents, AfterExecCmd);
            }
        }

        private void InitFilterDelete()
        {
            // Filter, effect and motion deletions carry AddFilterContent rather than
            // AddClipContent.
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.FILTER);
            var contents = new List<AddFilterContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Filter.FilterLogic filterLogic = new ProjectService.ProfessionalTrack.Logic.Filter.FilterLogic())
            {
                foreach (var clip in clips)
                {
                    // Filter lookups use both ID and track; null results are dropped.
                    var content = filterLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _deleteFilterCommand = new DeleteTrackFilterCommand(contents, AfterExecCmd);
            }
        }

        private void InitEffectDelete()
        {
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.EFFECT);
            var contents = new List<AddFilterContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Effect.EffectLogic effectLogic = new ProjectService.ProfessionalTrack.Logic.Effect.EffectLogic())
            {
                foreach (var clip in clips)
                {
                    // Effect lookups use both ID and track; null results are dropped.
                    var content = effectLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _deleteEffectCommand = new DeleteTrackEffectCommand(contents, AfterExecCmd);
            }
        }

        private void InitMotionDelete()
        {
            var clips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.MOTION);
            var contents = new List<AddFilterContent>();
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Motion.MotionLogic motionLogic = new ProjectService.ProfessionalTrack.Logic.Motion.MotionLogic())
            {
                foreach (var clip in clips)
                {
                    // Motion lookups use both ID and track; null results are dropped.
                    var content = motionLogic.FindClip(clip.ID, clip.TrackId);
                    if (content != null)
                        contents.Add(content);
                }
            }
            if (contents.Count > 0)
            {
                HasCommand = true;
                _deleteMotionCommand = new DeleteTrackMotionCommand(contents, AfterExecCmd);
            }
        }

        private void HandleDeleteTransition()
        {

            // Both lists are created here unconditionally, so they are non-null afterwards, even
            // when no transition is deleted.
            _lstDeleteTransitionContents = new List<TransitionContent>();
            _lstDeleteTransitionCommands = new List<BasicDeleteTransitionCommand>();
            var deleteTransitions = _deleteClips.Where(t => t.ElementType == TimeLineItemType.TRANSITION);
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Transition.TransitionLogic transitionLogic = new ProjectService.ProfessionalTrack.Logic.Transition.TransitionLogic())
            {
                foreach (var clip in deleteTransitions)
                {
                    // Explicitly selected transitions are looked up by ID and track; each found
                    // one gets its own delete command.
                    var content = transitionLogic.FindTransition(clip.ID, clip.TrackId);
                    if (content != null)
                    {
                        HasCommand = true;
                        _lstDeleteTransitionContents.Add(content);
                        _lstDeleteTransitionCommands.Add(new BasicDeleteTransitionCommand(content, AfterExecCmd));
                    }
                }
            }
            // Runs after the explicit transitions so those already collected can be recognised and
            // not added twice.
            HandleClipDeleteTransition();
        }

        private void HandleClipDeleteTransition()
        {
            // Only video and picture clips can carry attached transitions here, on any track.
            var deleteClips = _deleteClips.Where(t => t.ElementType == TimeLineItemType.VIDEO || t.ElementType == TimeLineItemType.PICTURE);
            using (SelneTro.ProjectService.ProfessionalTrack.Logic.Transition.TransitionLogic transitionLogic = new ProjectService.ProfessionalTrack.Logic.Transition.TransitionLogic())
            {
                foreach (var clip in deleteClips)
                {
                    // The clip ID goes in the second lookup position here and in the third
                    // position for transB, so a transition is found from either of its two
                    // positions.
                    var transA = transitionLogic.FindTransition(clip.TrackId, clip.ID, string.Empty);
                    // Skips transitions already collected, e.g. a transition between deleted clips
                    // A and B is found as transA for one and transB for the other but added once.
                    if (transA != null && _lstDeleteTransitionContents.All(t => t.ID != transA.ID))
                    {
                        _lstDeleteTransitionContents.Add(transA);
                        _lstDeleteTransitionCommands.Add(new BasicDeleteTransitionCommand(transA, AfterExecCmd));
                    }

                    var transB = transitionLogic.FindTransition(clip.TrackId, string.Empty, clip.ID);
                    if (transB != null && _lstDeleteTransitionContents.All(t => t.ID != transB.ID))
                    {
                        _lstDeleteTransitionContents.Add(transB);
                        _lstDeleteTransitionCommands.Add(new BasicDeleteTransitionCommand(transB, AfterExecCmd));
                    }
                }
            }
        }


        /// <summary>
        /// 设置选中项目
        /// </summary>
        private async Task SetSelection()
        {
            // The selection is cleared in both directions; only an undo refills it.
            Selections.Clear();
            //撤销删除片段，选中被删除的元素
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                // Each content captured at construction is added back as a selected item.
                foreach (var contentBase in _delContentBases)
                {
                    Selections.Add(new SelectedOperEntity(contentBase));
                }
            }
            var eventEntity = new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.SelectElementChgEvent,
                EventData = Selections
            };
            // Notifies listeners of the new selection, which is empty after Execute.
            await AfterExecCmd?.Invoke(eventEntity);
        }

        private async Task NotifyPropertyEdit()
        {
            // After Execute an empty list is sent; after an undo there is one entry per restored
            // content.
            List<PropertyEditEntity> toEdit = new List<PropertyEditEntity>();
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                foreach (var contentBase in _delContentBases)
                {
                    toEdit.Add(new PropertyEditEntity(contentBase));
                }
            }
            await UpdatePropertyEdit(toEdit, true);
        }
    }
}
