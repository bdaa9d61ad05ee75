namespace SelneTro.Models.Model
{
    /// <summary>
    /// Play progress of a player.
    /// </summary>
    public class PlayProgressInfo
    {
        public int CurrentFrameNo { get; set; }
        public int TotalFrameNo { get; set; }
        public string CurrentTimeStr { get; set; }
        public string TotalTimeStr { get; set; }
        public string Source { get; set; }
        public bool IsDragStart { get; set; }
        public object Tag { get; set; }
    }
}
