namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Moves a transition with its clips.
    /// </summary>
    public class MoveTransitionEntity
    {
        public string ClipAID { get; set; }
        public string ClipBID { get; set; }
        public string TrackId { get; set; }
        public string DesTrackId { get; set; }
        public string ID { get; set; }
    }
}
