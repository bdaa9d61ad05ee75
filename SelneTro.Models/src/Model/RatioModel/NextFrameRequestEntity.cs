using System;

namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Steps a player one frame forward.
    /// </summary>
    public class NextFrameRequestEntity
    {
        public Action ExecFinish { get; set; }
        public string PlayerId { get; set; }
    }
}
