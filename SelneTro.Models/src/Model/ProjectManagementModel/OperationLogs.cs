using System.Collections.Generic;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// The timelines of a simple-mode project (the first is the current one).
    /// </summary>
    public class OperationLogs : List<OperationLog>
    {
    }
}
