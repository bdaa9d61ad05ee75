namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Clears the project in a player.
    /// </summary>
    public class ClearProjectEntity
    {
        public int AttachTrackCount { get; set; }
        public bool AudioTrack { get; set; }
        public string Halign { get; set; }
        public string PlayerId { get; set; }
        public bool Replay { get; set; }
        public string Valign { get; set; }
    }
}
