using System.Collections.Generic;
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Splits several clips at a time.
    /// </summary>
    public class BatchSplitClipEntity
    {
        public List<SplitClipEntity> Clips { get; set; }
        public int SplitTime { get; set; }
    }
}
