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
        /// <summary>
        /// Whether the sources learn the new status: yes unless the caller says not, as with the
        /// player's own Pause.
        /// </summary>
        public bool NotifyStatus { get; set; } = true;
    }
}
