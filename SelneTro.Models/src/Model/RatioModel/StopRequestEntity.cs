using System;

namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Stops a player.
    /// </summary>
    public class StopRequestEntity
    {
        public string PlayerId { get; set; }
        public Action ExecFinish { get; set; }
    }
}
