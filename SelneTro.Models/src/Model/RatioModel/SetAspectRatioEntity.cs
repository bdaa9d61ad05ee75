namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Sets the aspect ratio and size of a player.
    /// </summary>
    public class SetAspectRatioEntity
    {
        public int Height { get; set; }
        public string PlayerId { get; set; }
        public double RatioX { get; set; }
        public double RatioY { get; set; }
        public int Width { get; set; }
    }
}
