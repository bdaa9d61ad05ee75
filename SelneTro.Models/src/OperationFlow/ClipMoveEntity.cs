namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Moves a clip to a track and time.
    /// </summary>
    public class ClipMoveEntity
    {
        public string DesTrackId { get; set; }
        public string ID { get; set; }
        public int Time { get; set; }
        public string TrackId { get; set; }
    }
}
