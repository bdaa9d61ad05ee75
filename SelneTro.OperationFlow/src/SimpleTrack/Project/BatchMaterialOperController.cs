/*
 * Static entry points that build the batch add and batch delete commands as IExecuteCommand
 * objects.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    public class BatchMaterialOperController
    {
        public static IExecuteCommand AddMaterial(BatchMaterialAddEntity materialAddEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            try
            {
                // Any exception from the BatchMaterialAddCommand constructor is swallowed and null
                // returned, so callers must check for null.
                return new BatchMaterialAddCommand(materialAddEntity, afterExecCmd);
            }
            catch
            {
                return null;
            }
        }

        public static IExecuteCommand MaterialBatchDelete(List<AddClipContent> lstMedia, List<AddClipContent> lstText, List<AddClipContent> lstAnimation,
            List<AudioClipContent> lstAudio, List<AddTransitionContent> lstTransitionContent, Action<ProjectOperEntity> afterExecCmd, int currentFrame)
        {
            // No try/catch here, so exceptions from the delete command's constructor, which
            // queries transition and track logic, reach the caller.
            return new BatchMaterialDeleteCommand(lstMedia, lstText, lstAnimation, lstAudio, lstTransitionContent, afterExecCmd, currentFrame);
        }
    }
}
