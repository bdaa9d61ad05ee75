/*
 * Undoable command that adds a placeholder media of a fixed duration. Execute asks MediaLogic to
 * add it, UnExecute deletes the placeholder again, and each returns the engine command. The
 * post-execution hooks do nothing.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.OperationFlow;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia
{
    internal class AddPlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// The length passed to AddPlaceholder. It is kept, so running Execute again after an undo
        /// recreates the same length.
        /// </summary>
        private int _duration;


        public AddPlaceholderMediaCommand(int duration, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            this._duration = duration;
            this._afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
        }


        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
        }

        public override CommandModel Execute()
        {
            return Add();
        }

        public override CommandModel UnExecute()
        {
            return Delete();
        }

        private CommandModel Add()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.AddPlaceholder(_duration);
            }
        }

        /// <summary>
        /// DeletePlaceholder takes no argument, so undo removes whatever placeholder MediaLogic
        /// holds at that moment.
        /// </summary>
        private CommandModel Delete()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.DeletePlaceholder();
            }
        }
    }
}
