/*
 * Wraps a single AddTrackCommand that shares this command's callback, and forwards Execute,
 * UnExecute and both post-command hooks to it. Each call returns a fresh CommandModel combined
 * with the inner command's result.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Track
{
    class TrackAddCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        private AddTrackCommand _addTrackCommand;

        public TrackAddCommand(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            // The inner command is created once here, so every Execute and UnExecute reuses the
            // track content it keeps.
            InitCommand();
        }
        /// <summary>
        /// The inner command reports AddTrack or DeleteTrack first, and then RefreshTrack goes out
        /// through the same callback, so listeners see the track change before the refresh.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            _addTrackCommand.AfterExecuteCmd();
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RefreshTrack
            });
        }

        public override void AfterCPPCmd(string msg)
        {
            _addTrackCommand.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            CommandModel stCommandTemp = _addTrackCommand.Execute();
            stCommand.Combine(stCommandTemp);
            return stCommand;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            CommandModel stCommandTemp = _addTrackCommand.UnExecute();
            stCommand.Combine(stCommandTemp);
            return stCommand;
        }
        private void InitCommand()
        {
            _addTrackCommand = new AddTrackCommand(_afterExecCmd);
        }
    }
}
