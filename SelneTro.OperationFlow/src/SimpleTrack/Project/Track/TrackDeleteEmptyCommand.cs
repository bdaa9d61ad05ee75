/*
 * Removes empty tracks by rebuilding the track list: it deletes every existing track, adds one new
 * track per track that held clips, and gives each clip the level of its new track. All child
 * commands are built once in the constructor from a snapshot of the tracks at that moment, so
 * later Execute and UnExecute calls replay that snapshot. Execute runs the deletes, then the adds,
 * then the clip commands, and merges every child's CommandModel into one result.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Track
{
    class TrackDeleteEmptyCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// One entry per track in the snapshot, whether empty or not.
        /// </summary>
        List<DeleteEmptyTrackCommand> _lstDeleteTrackCommand;
        /// <summary>
        /// One entry per non-empty track, so their count equals the number of levels handed out to
        /// clips.
        /// </summary>
        List<AddTrackCommand> _lstAddTrackCommand;
        List<AlterTextAnimationTrackCommand> _lstAlterTextAnimationTrackCommand;

        public TrackDeleteEmptyCommand(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }
        public override void AfterExecuteCmd()
        {
            // RefreshProject runs before any child reports. The children then report in the same
            // group order that their Execute or UnExecute used, and RefreshTrack is sent last.
            RefreshProject();
            if (_executeType == "Execute")
            {
                foreach (DeleteEmptyTrackCommand cmd in _lstDeleteTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (AddTrackCommand cmd in _lstAddTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (AlterTextAnimationTrackCommand cmd in _lstAlterTextAnimationTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
            }
            else
            {
                foreach (AddTrackCommand cmd in _lstAddTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (DeleteEmptyTrackCommand cmd in _lstDeleteTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
                foreach (AlterTextAnimationTrackCommand cmd in _lstAlterTextAnimationTrackCommand)
                {
                    cmd.AfterExecuteCmd();
                }
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RefreshTrack
            });
        }

        /// <summary>
        /// Forwards the message to every child in one fixed order, whichever direction ran last.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (DeleteEmptyTrackCommand cmd in _lstDeleteTrackCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (AddTrackCommand cmd in _lstAddTrackCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
            foreach (AlterTextAnimationTrackCommand cmd in _lstAlterTextAnimationTrackCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            foreach (DeleteEmptyTrackCommand cmd in _lstDeleteTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.Execute();
                stCommand.Combine(cmdModelTemp);
            }
            foreach (AddTrackCommand cmd in _lstAddTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.Execute();
                stCommand.Combine(cmdModelTemp);
            }
            foreach (AlterTextAnimationTrackCommand cmd in _lstAlterTextAnimationTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.Execute();
                stCommand.Combine(cmdModelTemp);
            }
            return stCommand;
        }

        /// <summary>
        /// The adds are undone before the deleted tracks are restored, which reverses the order
        /// Execute used for those two groups; the clip commands are undone last in both directions.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            foreach (AddTrackCommand cmd in _lstAddTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.UnExecute();
                stCommand.Combine(cmdModelTemp);
            }
            foreach (DeleteEmptyTrackCommand cmd in _lstDeleteTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.UnExecute();
                stCommand.Combine(cmdModelTemp);
            }
            foreach (AlterTextAnimationTrackCommand cmd in _lstAlterTextAnimationTrackCommand)
            {
                CommandModel cmdModelTemp = cmd.UnExecute();
                stCommand.Combine(cmdModelTemp);
            }
            return stCommand;
        }
        private void InitCommand()
        {
            _lstDeleteTrackCommand = new List<DeleteEmptyTrackCommand>();
            _lstAddTrackCommand = new List<AddTrackCommand>();
            _lstAlterTextAnimationTrackCommand = new List<AlterTextAnimationTrackCommand>();
            using (TrackLogic logic_track = new TrackLogic())
            {
                // Every child command is derived from this one list, so tracks added or removed
                // after construction are not reflected.
                List<AddTrackContent> tracks = logic_track.GetAllTrack();
                InitDeleteTrackCommand(tracks);
                InitAlterTextAnimationCommand(tracks);
            }
        }

        private void InitDeleteTrackCommand(List<AddTrackContent> tracks)
        {
            foreach (AddTrackContent item in tracks)
            {
                _lstDeleteTrackCommand.Add(new DeleteEmptyTrackCommand(item, _afterExecCmd));
            }
        }

        /// <summary>
        /// Level numbers start at 1 and advance only for tracks that have segments. Example: track
        /// A with 2 clips, track B empty and track C with 1 clip give A's clips level 1 and C's
        /// clip level 2, plus two AddTrackCommands; B gets only its delete.
        /// </summary>
        private void InitAlterTextAnimationCommand(List<AddTrackContent> tracks)
        {
            int iLevel = 1;
            foreach (AddTrackContent item in tracks)
            {
                if (item.Segments.Count > 0)
                {
                    foreach (AddClipContent clip in item.Segments)
                    {
                        _lstAlterTextAnimationTrackCommand.Add(new AlterTextAnimationTrackCommand(clip, iLevel, _afterExecCmd));
                    }
                    ++iLevel;
                    // One new track is queued for each level handed out, so the adds match the
                    // levels given to clips.
                    _lstAddTrackCommand.Add(new AddTrackCommand(_afterExecCmd));
                }
            }
        }
    }
}
