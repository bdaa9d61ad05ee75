/*
 * Pastes the first entry of a copied-animation list onto a track as one undoable composite
 * command. The constructor builds all sub-commands up front: an add-track command when the target
 * track is past the existing video tracks, the add-animation command, and trim and
 * delete-transition lists that Unitity.FindTrimDeleteByAddAttachMaterial fills for the paste start
 * and track. Execute runs add-track, then trims, then the add, then transition deletes, merging
 * every returned CommandModel into one. UnExecute removes the animation before the track.
 * AfterExecuteCmd refreshes the project and forwards follow-up notifications, flipping the
 * track/animation order with the execute type.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Models.Ext;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// Sub-commands are created once in the constructor and reused for every redo and undo, so
    /// their captured state must stay valid across the whole undo history.
    /// </summary>
    class AnimationCopyPasteCommand : BaseCommand
    {
        private List<CopyPasteAnimation> _pasteContents;
        private string _trackId;
        private int _startTime;
        private int _duration;

        private AddMediaTrackCommand _addTrackCommand = null;

        private BasicAddAnimationCommand _addAnimationCommand;

        /// <summary>
        /// Both lists come back as out parameters from the helper and may be null, which is why
        /// every use goes through the null-conditional ForEach.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;

        /// <summary>
        /// pasteContents must hold at least one item, because InitCommand calls First(), which
        /// throws InvalidOperationException on an empty list. Items after the first are ignored.
        /// </summary>
        public AnimationCopyPasteCommand(List<CopyPasteAnimation> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // On Execute the track notification goes before the animation, and on undo after it,
            // matching the order in which the track and the clip appear or disappear.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());

            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            ClearSelections();

            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // The track is added first so that it exists before trims run and before the animation
            // is placed on it.
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t =>
            {
                stCmd.Combine(t.Execute());
            });

            // No null check is needed here: InitCommand always assigns _addAnimationCommand.
            stCmd.Combine(_addAnimationCommand.Execute());

            _deleteTransCommands?.ForEach(t =>
            {
                stCmd.Combine(t.Execute());
            });

            // Selection is set after the add, because _addAnimationCommand.Animation is only
            // filled by its Execute.
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();

            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // The animation is deleted before its track is removed, the reverse of the Execute
            // order. Trims and transition deletes are then undone in their original list order.
            stCmd.Combine(_addAnimationCommand.UnExecute());

            stCmd.Combine(_addTrackCommand?.UnExecute());

            _trimDeleteCommands?.ForEach(t =>
            {
                stCmd.Combine(t.UnExecute());
            });
            _deleteTransCommands?.ForEach(t =>
            {
                stCmd.Combine(t.UnExecute());
            });
            return stCmd;
        }

        private void InitCommand()
        {
            var item = _pasteContents.First();
            _startTime = item.PasteBeginTime;
            _duration = item.Duration;
            _trackId = item.PasteTrackId;

            // The copied entry is converted to clip content, so the add command takes its
            // source-clip constructor and copies from it rather than building from raw material.
            var clipContent = CopyPasteAnimation.ConvertTo(item);
            // Records the paste start as this command's seek frame.
            SeekFrame = _startTime;

            InitTrackCommand();

            _addAnimationCommand = new BasicAddAnimationCommand(clipContent, _startTime, _duration, _trackId, AfterExecCmd);

            InitTrimDeleteCommand();
        }

        private void InitTrimDeleteCommand()
        {
            Unitity.FindTrimDeleteByAddAttachMaterial(_startTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                int videoTrackCount = trackLogic.GetVideoTrackCount();

                int trackID = _trackId.GetTrackID();

                // A track is added only when the parsed track number is past the last index.
                // Example: with 3 video tracks and a track ID of 3, 3 - 1 = 2 < 3, so an
                // AddMediaTrackCommand is queued; an ID of 2 gives 2 < 2 = false, so none is
                // queued.
                if (videoTrackCount - 1 < trackID)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
        private void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_addAnimationCommand.Animation));
            PropertyEdits.Add(new PropertyEditEntity(_addAnimationCommand.Animation));
        }
    }
}
