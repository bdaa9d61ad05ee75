using System;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Pauses a player.
    /// </summary>
    public class PauseRequestEntity
    {
        public string PlayerId { get; set; }
        public Action ExecFinish { get; set; }
        public bool NotifyStatus { get; set; }
    }
}
