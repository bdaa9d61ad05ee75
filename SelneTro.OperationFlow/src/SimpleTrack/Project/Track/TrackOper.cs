/*
 * Factory for track commands that returns null instead of a command when Unitity reports that a
 * track cannot be added or deleted, so callers must check for null before they execute.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Track
{
    /// <summary>
    /// 操作-轨道
    /// </summary>
    public class TrackOper
    {
        /// <summary>
        /// 在尾部添加空轨道命令
        /// </summary>
        public static IExecuteCommand AddEmptyTrack(Action<ProjectOperEntity> afterExecCmd)
        {
            if (!Unitity.CanAddTrack())
            {
                return null;
            }
            // The callback is passed through unchanged to the created command.
            return new TrackAddCommand(afterExecCmd);
        }

        /// <summary>
        /// 删除空轨道命令
        /// </summary>
        public static IExecuteCommand DeleteEmptyTrack(Action<ProjectOperEntity> afterExecCmd)
        {
            if (!Unitity.CanDeleteTrack())
            {
                return null;
            }
            return new TrackDeleteEmptyCommand(afterExecCmd);
        }
    }
}
