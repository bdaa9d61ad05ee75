namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Mutes or unmutes a clip.
    /// </summary>
    public class ClipMuteEntity
    {
        public string ID { get; set; }
        public bool Mute { get; set; }
        public string TrackId { get; set; }
    }
}
