namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Sets the volume of a player.
    /// </summary>
    public class PreviewVolumeRequestEntity
    {
        public string PlayerId { get; set; }
        public double Volume { get; set; }
    }
}
