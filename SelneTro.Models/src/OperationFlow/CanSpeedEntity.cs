namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Asks whether a clip can take a speed.
    /// </summary>
    public class CanSpeedEntity
    {
        public string ID { get; set; }
        public double Speed { get; set; }
        public string TrackId { get; set; }
    }
}
