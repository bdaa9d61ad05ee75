using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Listeners of licence limit dialogs.
    /// </summary>
    public class LimitEventRequestEntity
    {
        public Action ShowExportAction { get; set; }
        public Action<LimitUpgradeAction> ShowTimeLimitAction { get; set; }
    }
}
