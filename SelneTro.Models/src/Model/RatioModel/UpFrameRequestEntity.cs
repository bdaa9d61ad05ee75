using System;

namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Steps a player one frame back.
    /// </summary>
    public class UpFrameRequestEntity
    {
        public Action ExecFinish { get; set; }
        public string PlayerId { get; set; }
    }
}
