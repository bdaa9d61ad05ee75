/*
 * Builds the undoable command that swaps a clip's custom animation key frames between a source and
 * a destination model. Unlike the other factories, it does no null check and no clip-existence
 * check, and it never returns null.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.KeyFame;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory
{
    public class CommonCommandFactory
    {
        public static EditClipCustomAnimationKeyFrameCommand CreateEditClipCustomAnimationKeyFrameCommand(int currentFrameIndex,
            AddClipContent clipContent, ClipCustomAnimationKeyFramePropertyModel srcPropertyModel,
            ClipCustomAnimationKeyFramePropertyModel destPropertyModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            return new EditClipCustomAnimationKeyFrameCommand(currentFrameIndex,
                clipContent, srcPropertyModel, destPropertyModel, afterExecCmd);
        }
        
    }
}
