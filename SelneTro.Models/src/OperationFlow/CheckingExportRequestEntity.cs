using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Checks whether a project of a length may be exported.
    /// </summary>
    public class CheckingExportRequestEntity
    {
        public Action<bool> CalBackAction { get; set; }
        public long TotalTime { get; set; }
    }
}
