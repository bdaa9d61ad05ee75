using System;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Result of one queued task of a TaskQueueManager.
    /// </summary>
    public class FuncCompletedEventArgs : EventArgs
    {
        public FuncCompletedEventArgs(object result)
        {
            Result = result;
        }

        public object Result { get; }
    }
}
