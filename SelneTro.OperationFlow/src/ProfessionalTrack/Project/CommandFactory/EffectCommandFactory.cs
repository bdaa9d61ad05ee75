/*
 * Turns filter apply-to-all and apply-to-selected requests into undoable commands. Each builder
 * returns null instead of a command when there is nothing to apply, so callers must treat null as
 * "no undo step".
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    public class EffectCommandFactory
    {
        public static IExecuteCommand BuildEffectApplyToAllCmd(FilterApplyToAllEntity effectApplyToAllEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if(effectApplyToAllEntity == null)
            {
                return null;
            }
            // The command is built first because only its HasCommand flag tells whether anything
            // would change. An empty result is dropped rather than handed back as a no-op.
            var cmd = new FilterApplyToAllCommand(effectApplyToAllEntity, afterExecCmd);
            if(!cmd.HasCommand)
            {
                return null;
            }
            return cmd;
        }

        public static IExecuteCommand BuildEffectApplyToSelectedCmd(FilterApplyToSelectedEntity effectApplyToSelectedEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // The checks short-circuit left to right, so FilterOper.CanApplyToSelected runs only
            // once the entity and its Material are non-null. Its out parameter supplies the clip
            // list the command acts on.
            if(effectApplyToSelectedEntity == null||effectApplyToSelectedEntity.Material == null|| !FilterOper.CanApplyToSelected(effectApplyToSelectedEntity, out List<AddClipContent> clipContent))
            {
                return null;
            }

            return new FilterApplyToSelectedCommand(clipContent, effectApplyToSelectedEntity.Material, afterExecCmd);
        }
    }
}
