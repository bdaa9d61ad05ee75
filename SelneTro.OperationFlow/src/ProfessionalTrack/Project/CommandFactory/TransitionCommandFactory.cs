/*
 * Wraps transition apply-to-all and apply-to-selected requests in undoable commands. Each builder
 * yields null when the request is missing or cannot produce a command.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.OperationFlow;
using System;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    public class TransitionCommandFactory
    {
        public static IExecuteCommand BuildTransitionApplyToAllCmd(TransitionApplyToAllEntity transitionApplyToAllEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if(transitionApplyToAllEntity == null)
            {
                return null;
            }
            // HasCommand is checked after construction, so an apply-to-all that would change
            // nothing returns null rather than an empty undo step.
            var cmd = new TransitionApplyToAllCommand(transitionApplyToAllEntity, afterExecCmd);
            if(!cmd.HasCommand)
            {
                return null;
            }
            return cmd;
        }

        public static IExecuteCommand BuildTransitionApplyToSelectedCmd(TransitionApplyToSelectedEntity transitionApplyToSelectedEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if(transitionApplyToSelectedEntity == null||transitionApplyToSelectedEntity.Material == null)
            {
                return null;
            }
            // Any exception from the TransitionApplyToSelectedCommand constructor is swallowed and
            // returned as null. That is the same result as a missing entity or Material, so
            // callers cannot tell the two cases apart.
            try
            {
                return new TransitionApplyToSelectedCommand(transitionApplyToSelectedEntity, afterExecCmd);
            }
            catch
            {
                return null;
            }
        }
    }
}
