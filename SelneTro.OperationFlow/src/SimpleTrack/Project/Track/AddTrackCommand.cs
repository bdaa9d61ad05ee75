/*
 * Creates a track through TrackLogic on Execute and deletes that same track on UnExecute, then
 * reports the outcome to a callback as a ProjectOperEntity. On the first Execute, TrackLogic
 * builds new track content, and this command keeps it, so a later undo or redo acts on that one
 * track instead of creating another. AfterExecuteCmd must follow Execute or UnExecute, because the
 * direction that ran last decides whether the entity reports AddTrack or DeleteTrack.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Track
{
    class AddTrackCommand : BaseCommand
    {
        /// <summary>
        /// Copied from the Level of the content that TrackLogic creates on the first Execute; a
        /// redo does not update it.
        /// </summary>
        private int trackLevel;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// Null until the first Execute; afterwards it holds the created track and is passed back
        /// to TrackLogic on every later add or delete.
        /// </summary>
        private AddTrackContent _trackContent;
        private ProjectOperEntity _projectOper;

        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }

        public AddTrackCommand(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            _projectOper = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AddTrack,
                TrackContent = _trackContent
            };
            // After UnExecute the track has just been removed, so the same content is reported as
            // deleted.
            if (_executeType == "UnExecute")
            {
                _projectOper.Status = ProjectOperStatus.DeleteTrack;
            }
            // During a batch update the entity is still built and exposed through ProjectOper, but
            // the callback is not invoked.
            if (!IsBatchUpdate)
                _afterExecCmd?.Invoke(_projectOper);
        }
        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCommand = new CommandModel();
            // The returned CommandModel stays empty; the track change is made directly through
            // TrackLogic.
            Add(stCommand);
            return stCommand;
        }


        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCommand = new CommandModel();
            Delete(stCommand);
            return stCommand;
        }

        private void Add(CommandModel stCmd)
        {

            using (TrackLogic logic_track = new TrackLogic())
            {
                // Null content means this is the first run, so a fresh track is created; on a redo
                // the stored content is added again.
                if (_trackContent == null)
                {
                    _trackContent = logic_track.Add();
                    trackLevel = _trackContent.Level;
                }
                else
                {
                    logic_track.Add(_trackContent);
                }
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
