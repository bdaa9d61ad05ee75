using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Seeks a player to a frame.
    /// </summary>
    public class PreviewSeekRequestEntity
    {
        public int Frame { get; set; }
        public string Source { get; set; }
        public string PlayerId { get; set; }
        public Action Complete { get; set; }
        public bool ForcRefresh { get; set; }
    }
}
