/*
 * Undoable command that removes the placeholder media and recreates it on undo. The duration is
 * captured at construction, so UnExecute adds a placeholder with the length it had then.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.OperationFlow;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia
{
    internal class DeletePlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private int _duration;

        public DeletePlaceholderMediaCommand(Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            this._afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            Init();
        }


        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
        }

        public override CommandModel Execute()
        {
            return Delete();
        }

        public override CommandModel UnExecute()
        {
            return Add();
        }

        /// <summary>
        /// Reads the placeholder's Duration, so a placeholder must exist when the command is
        /// constructed.
        /// </summary>
        private void Init()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                var placeholderMedia = logic.GetPlaceholder();
                _duration = placeholderMedia.Duration;
            }
        }


        /// <summary>
        /// Undo builds a new placeholder instead of restoring the removed object, and only the
        /// duration carries over.
        /// </summary>
        private CommandModel Add()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.AddPlaceholder(_duration);
            }
        }

        private CommandModel Delete()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.DeletePlaceholder();
            }
        }
    }
}
