namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Screenshot of the player view at a position.
    /// </summary>
    public class PalyerViewScreenshot
    {
        public string OutName { get; set; }
        public string OutPath { get; set; }
        public int Position { get; set; }
    }
}
