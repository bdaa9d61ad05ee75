namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Reverses a clip.
    /// </summary>
    public class ClipReverseEditEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
    }
}
