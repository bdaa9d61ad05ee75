namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Changes the speed of a clip.
    /// </summary>
    public class ClipSpeedEditEntity
    {
        public string ID { get; set; }
        public double Speed { get; set; }
        public string TrackId { get; set; }
    }
}
