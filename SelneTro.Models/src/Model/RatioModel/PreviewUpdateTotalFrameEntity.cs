namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Tells a player its length changed and where to seek.
    /// </summary>
    public class PreviewUpdateTotalFrameEntity
    {
        public string PlayerId { get; set; }
        public int SeekFrame { get; set; }
    }
}
