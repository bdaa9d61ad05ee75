/*
 * Factory for the aspect ratio command. It returns null when Unitity.IsRatioEquals reports the
 * requested ratio as equal, so nothing is queued; otherwise it returns a new AspectRatioCommand.
 * Callers must handle null.
 */
using System;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;

namespace SelneTro.OperationFlow.SimpleTrack.Project.AspectRatio
{
    public class AspectRatioOper
    {
        /// <summary>
        /// 设置工程比例
        /// </summary>
        public static IExecuteCommand SetAspectRatio(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
        {
            if (Unitity.IsRatioEquals(aspectRatio))
                return null;
            
            return new AspectRatioCommand(aspectRatio, afterExecCmd);
        }
    }
}
