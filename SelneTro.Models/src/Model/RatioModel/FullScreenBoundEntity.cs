namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Size of a player in full screen.
    /// </summary>
    public class FullScreenBoundEntity
    {
        public int Height { get; set; }
        public string PlayerId { get; set; }
        public int Width { get; set; }
    }
}
