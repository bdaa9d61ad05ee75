using SelneTro.Models.OperationFlow;

namespace SelneTro.RegistModule.ITF
{
    /// <summary>
    /// An edit to check against the free edition's limits.
    /// </summary>
    public class CheckingOperateRequestEntity
    {
        /// <summary>Timeline length in frames after the edit.</summary>
        public long TotalFrame { get; set; }

        /// <summary>The kind of edit.</summary>
        public LimitUpgradeAction UpgradeAction { get; set; }
    }
}
