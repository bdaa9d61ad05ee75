/*
 * Removes one existing track effect, and re-adds the same content on undo, using EffectLogic for
 * both steps. The direction that ran is recorded, so AfterExecuteCmd reports TrackDelEffect after
 * Execute and TrackAddEffect after UnExecute. This is the mirror of the add command.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class BasicTrackEffectDeleteCommand : BaseCommand
    {
        private readonly AddFilterContent _filterContent;

        public BasicTrackEffectDeleteCommand(AddFilterContent filterContent, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {        
            _filterContent = filterContent;
        }

        public override void AfterExecuteCmd()
        {
            // Every state except UnExecute is reported as a deletion.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TrackAddEffect : ProfessionalTrackEventType.TrackDelEffect,
                EventData = _filterContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return DeleteTrackEffect();
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return AddTrackEffect();
        }

        private CommandModel AddTrackEffect()
        {
            using (EffectLogic logic = new EffectLogic())
            {
                // The stored content object is re-added as it is, so its ID and track stay the
                // same as before the delete.
                return logic.AddTrackEffect(_filterContent);
            }
        }

        private CommandModel DeleteTrackEffect()
        {
            using (EffectLogic logic = new EffectLogic())
            {
                // The deletion is found by both the effect ID and its track ID.
                return logic.DeleteTrackEffect(_filterContent.ID, _filterContent.TrackID);
            }
        }
    }
}
