/*
 * Deletes one given track through TrackLogic on Execute and adds the same content back on
 * UnExecute, then tells a callback which of the two happened. The track content and the callback
 * both come in through the constructor, so every Execute and UnExecute works on that same track.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Track
{
    class DeleteEmptyTrackCommand : BaseCommand
    {
        AddTrackContent _trackContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        public DeleteEmptyTrackCommand(AddTrackContent trackContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _trackContent = trackContent;
            _afterExecCmd = afterExecCmd;
        }
        /// <summary>
        /// Reports DeleteTrack after Execute and AddTrack after UnExecute; unlike AddTrackCommand,
        /// it invokes the callback without checking IsBatchUpdate.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            var projectOper = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.DeleteTrack,
                TrackContent = _trackContent
            };
            if (_executeType == "UnExecute")
            {
                projectOper.Status = ProjectOperStatus.AddTrack;
            }
            _afterExecCmd?.Invoke(projectOper);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            // The CommandModel passed down is not filled, so callers get an empty model; the work
            // happens inside TrackLogic.
            Delete(stCommand);
            return stCommand;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            Add(stCommand);
            return stCommand;
        }

        private void Add(CommandModel stCmd)
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                logic_track.Add(_trackContent);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                logic_track.Delete(_trackContent);
            }
        }

    }
}
