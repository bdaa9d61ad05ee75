/*
 * Undoable command that changes the placeholder media's duration. The current duration is read in
 * the constructor. Execute applies the new duration, and UnExecute writes back the duration
 * present when the command was built.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models.OperationFlow;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia
{
    internal class AlterPlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// _desDuration is the target length, and _srcDuration is the length captured once by Init.
        /// </summary>
        private int _desDuration;
        private int _srcDuration;


        public AlterPlaceholderMediaCommand(int duration, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            this._desDuration = duration;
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
            return AlterPlaceholder(_desDuration);
        }

        public override CommandModel UnExecute()
        {
            return AlterPlaceholder(_srcDuration);
        }

        /// <summary>
        /// Runs from the constructor and dereferences the placeholder, so a placeholder must
        /// already exist when the command is created.
        /// </summary>
        private void Init()
        {
            using (MediaLogic logic = new MediaLogic())
            {
                var placeholderMedia = logic.GetPlaceholder();
                _srcDuration = placeholderMedia.Duration;
            }
        }

        /// <summary>
        /// Execute and UnExecute share this method and differ only in the duration they pass.
        /// </summary>
        public CommandModel AlterPlaceholder(int duration)
        {
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.AlterPlaceholder(duration);
            }
        }
    }
}
