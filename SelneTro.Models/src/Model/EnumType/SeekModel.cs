using System;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// A seek of a player to a frame.
    /// </summary>
    public class SeekModel
    {
        public string Source { get; set; }
        public int Frame { get; set; }
        /// <summary>
        /// Redraw even when the frame does not change.
        /// </summary>
        public bool ForcRefresh { get; set; }
        /// <summary>
        /// Runs once the seek is done.
        /// </summary>
        public Action Complete { get; set; }
    }
}
