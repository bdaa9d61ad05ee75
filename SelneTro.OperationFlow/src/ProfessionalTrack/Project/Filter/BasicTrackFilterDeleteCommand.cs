/*
 * Deletes one track filter as an undoable command. Execute removes it by ID and track ID through
 * FilterLogic, and UnExecute re-adds the same content. DeleteTrackFilterCommand builds one of
 * these per filter and forwards its calls to it.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class BasicTrackFilterDeleteCommand : BaseCommand
    {
        /// <summary>
        /// Supplies the ID and track ID needed for deletion and the full content needed to restore
        /// the filter.
        /// </summary>
        private readonly AddFilterContent _filterContent;

        public BasicTrackFilterDeleteCommand(AddFilterContent filterContent, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _filterContent = filterContent;
        }

        /// <summary>
        /// Reports TrackAddClip after UnExecute and TrackDeleteClip otherwise, the same event types
        /// BasicAddTrackFilterCommand uses in the opposite direction.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = this.CurrentCmdExecuteType == CmdExecuteType.UnExecute
                       ? ProfessionalTrackEventType.TrackAddClip
                       : ProfessionalTrackEventType.TrackDeleteClip,
                EventData = this._filterContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            this.CurrentCmdExecuteType = CmdExecuteType.Execute;
            return DeleteTrackEffect();
        }

        public override CommandModel UnExecute()
        {
            this.CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return AddTrackEffect();
        }

        /// <summary>
        /// Restores the original content so the filter's ID stays the same across undo and redo.
        /// </summary>
        private CommandModel AddTrackEffect()
        {
            using (var filterLogic = new FilterLogic())
            {
                return filterLogic.AddTrackEffect(this._filterContent);
            }
        }

        private CommandModel DeleteTrackEffect()
        {
            using (var filterLogic = new FilterLogic())
            {
                return filterLogic.DeleteTrackFilter(this._filterContent.ID, this._filterContent.TrackID);
            }
        }
    }
}
