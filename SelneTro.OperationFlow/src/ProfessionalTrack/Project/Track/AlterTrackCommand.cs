/*
 * Accepts clip content and a track id but stores neither. Execute and UnExecute return empty
 * CommandModel instances and both notification hooks do nothing, so running or undoing it changes
 * no track state.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Track
{
    internal class AlterTrackCommand : BaseCommand
    {
        public AlterTrackCommand(ContentBase clipContent, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {

        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
        }

        public override CommandModel Execute() => new CommandModel();

        public override CommandModel UnExecute() => new CommandModel();
    }
}
