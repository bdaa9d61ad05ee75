/*
 * Asks for player PlayerId to take a new Width and Height, with ForcRefresh as a flag to force a
 * refresh.
 */
namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Resizes a player.
    /// </summary>
    public class PreviewResizeRequestEntity
    {
        public bool ForcRefresh { get; set; }
        public int Height { get; set; }
        public string PlayerId { get; set; }
        public int Width { get; set; }
    }
}
