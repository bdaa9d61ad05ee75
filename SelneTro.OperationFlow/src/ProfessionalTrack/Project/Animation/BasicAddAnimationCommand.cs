/*
 * Adds one animation clip to a track, removes it on undo, and keeps the clip object so a redo
 * re-inserts that same clip. It takes one of three inputs: raw material with an explicit
 * placement, a source clip to copy to a new position, or a clip that is already placed. The first
 * Execute creates the clip through AnimationLogic.AddClipByMaterial. Later Executes, or any
 * Execute on a command built from a placed clip, re-add the stored clip through AddClip, and
 * UnExecute deletes it. AfterExecuteCmd then reports AddAnimation or DeleteAnimation through the
 * callback unless a batch update is under way.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    class BasicAddAnimationCommand : BaseCommand
    {
        private MaterialModel _stMaterial;
        private string _trackId;
        private int _startTime;
        private int _duration;
        /// <summary>
        /// Holds the clip on the timeline. It is null until the first Execute, except with the
        /// third constructor, and its null-ness decides between Add and Recovery.
        /// </summary>
        private AddClipContent _clipContent;

        /// <summary>
        /// Set only by the source-clip constructor. It selects the AddClipByMaterial overload that
        /// copies from an existing clip instead of from bare material.
        /// </summary>
        private AddClipContent _sourceClipContent;

        private int _seekFrame;
        public int SeekFrame => _seekFrame;

        private AddClipContent _animation;

        public AddClipContent Animation => _animation;

        private ProfessionalTrackEventEntity _projectOper;

        public ProfessionalTrackEventEntity ProjectOper => _projectOper;

        public BasicAddAnimationCommand(MaterialModel materialModel, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _duration = duration;
            _trackId = trackId;
        }

        public BasicAddAnimationCommand(AddClipContent clipContent, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _sourceClipContent = clipContent;

            _stMaterial = _sourceClipContent.RawModel;
            _startTime = startTime;
            _duration = duration;
            _trackId = trackId;
        }
        /// <summary>
        /// Because this constructor sets _clipContent directly, Execute skips creation and re-adds
        /// the given clip through Recovery. Its placement comes from the clip itself.
        /// </summary>
        public BasicAddAnimationCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _stMaterial = _clipContent.RawModel;
            _startTime = clipContent.BeginTime;
            _duration = clipContent.Duration;
            _trackId = _clipContent.TrackID;
        }

        public override void AfterExecuteCmd()
        {
            // EventData is the stored clip in both directions, so an undo event carries the clip
            // that was just deleted.
            _projectOper = new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.AddAnimation, EventData = _clipContent };
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _projectOper.EventType = ProfessionalTrackEventType.DeleteAnimation;
            }
            if (!IsBatchUpdate)
            {
                AfterExecCmd?.Invoke(_projectOper);
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            CommandModel stCmd = new CommandModel();

            // Only the first run takes the Add path. Add assigns _clipContent, so every redo after
            // that goes through Recovery and reuses the same clip object.
            if (_clipContent == null)
            {
                Add(stCmd);
            }
            else
            {
                Recovery(stCmd);
            }

            // Depends on _clipContent having been set by Add or by the constructor. The seek frame
            // is taken from the clip's begin time after it is placed.
            Selections.Add(new SelectedOperEntity(_clipContent));
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
            _seekFrame = _clipContent.BeginTime;
            _animation = _clipContent;

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            CommandModel stCmd = new CommandModel();
            Delete(stCmd);

            // Animation is cleared on undo, so a parent reading it after UnExecute gets null.
            _animation = null;
            return stCmd;
        }

        private void Add(CommandModel stCmd)
        {
            using (var animationLogic = new AnimationLogic())
            {
                if (_sourceClipContent == null)
                {
                    // AddClipByMaterial returns a pair: the created clip and the command data to
                    // merge into the result.
                    var addStageResult = animationLogic.AddClipByMaterial(_stMaterial, _startTime, _duration, _trackId);
                    _clipContent = addStageResult.Item1;
                    stCmd.Combine(addStageResult.Item2);
                }
                else
                {
                    var addClipResult = animationLogic.AddClipByMaterial(_sourceClipContent, _startTime, _duration, _trackId);
                    _clipContent = addClipResult.Item1;
                    stCmd.Combine(addClipResult.Item2);
                }
            }
        }

        private void Recovery(CommandModel stCmd)
        {
            using (var animationLogic = new AnimationLogic())
            {
                var recoveryResult = animationLogic.AddClip(_clipContent);
                stCmd.Combine(recoveryResult);
            }
        }

        /// <summary>
        /// Deletes whatever _clipContent holds, so UnExecute requires a prior Execute, or the
        /// placed-clip constructor, to have set it.
        /// </summary>
        private void Delete(CommandModel stCmd)
        {
            using (var animationLogic = new AnimationLogic())
            {
                var deleteStageResult = animationLogic.DeleteClip(_clipContent);
                stCmd.Combine(deleteStageResult);
            }
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }
}
