/*
 * Static factory that checks its input and builds transition commands for adding, editing and
 * moving. Each method returns null instead of a command when its checks fail. Callers must
 * therefore test for null before running the result.
 */
namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    using SelneTro.Bll.UndoRedo;
    using SelneTro.Communication;
    using SelneTro.Models;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.Models.OperationFlow;
    using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
    using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class TransOper
    {
        public static BatchTransitionAddCommand TransAdd(Models.MaterialModel stMaterial, TransitionType transitionType, List<string> clipIds,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Only materials of type Transition may be added; null or any other type yields no
            // command.
            if (stMaterial == null || stMaterial._Type != Models.MaterialType.Transition)
            {
                return null;
            }

            return new BatchTransitionAddCommand(stMaterial, transitionType, clipIds, afterExecCmd);
        }
        public static BaseCommand TransitionCopyPaste(List<CopyPasteTransition> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // pasteContents must hold at least one entry, because First throws on an empty list.
            // Only the first entry's raw model is read, and a missing model yields null.
            CopyPasteTransition firstTrans = pasteContents.First();
            var srcModel = firstTrans.RawModel;

            if (srcModel == null)
            {
                return null;
            }
            var modelType = srcModel._Type;

            return null;
        }
        
        public static IExecuteCommand TransitionEdit(TransitionContent transitionContent,
            TransitionPropertiesModel srcTransitionPropertiesModel,
            TransitionPropertiesModel destTransitionPropertiesModel,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (transitionContent == null)
            {
                return null;
            }

            // destTransitionPropertiesModel must be non-null. IsApplyAll selects
            // TransitionEditApplyAllCommand; otherwise the single-transition TransitionEditCommand
            // is used.
            if (destTransitionPropertiesModel.IsApplyAll)
            {
                return new TransitionEditApplyAllCommand(transitionContent, srcTransitionPropertiesModel, destTransitionPropertiesModel, afterExecCmd);
            }
            return new TransitionEditCommand(transitionContent, srcTransitionPropertiesModel, destTransitionPropertiesModel, afterExecCmd);
        }

        public static IExecuteCommand TransitionMove(MoveTransitionEntity moveEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            TransitionContent transitionContent = null;
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                // The transition is looked up by ID on its current track. The move is refused with
                // null if it is missing or if CanMoveTransition rejects the destination track and
                // clip pair. The logic object is disposed before the command is built.
                transitionContent = transitionLogic.FindTransition(moveEntity.ID, moveEntity.TrackId);
                if (transitionContent == null || !transitionLogic.CanMoveTransition(transitionContent, moveEntity.DesTrackId, moveEntity.ClipAID, moveEntity.ClipBID))
                {
                    return null;
                }
            }
            
            return new TransitionMoveCommand(transitionContent, moveEntity.ClipAID, moveEntity.ClipBID, moveEntity.DesTrackId, afterExecCmd); 
        }
    }
}
