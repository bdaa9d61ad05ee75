namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Prepares a player to play from a position.
    /// </summary>
    public class PrePlayEntity
    {
        public bool AutoPlay { get; set; }
        public int Height { get; set; }
        public string PlayerId { get; set; }
        public int Position { get; set; }
        public int Width { get; set; }
    }
}
