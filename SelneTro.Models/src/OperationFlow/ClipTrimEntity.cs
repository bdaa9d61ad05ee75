/*
 * Names a clip by ID and TrackId and gives the amounts to trim from its left and right ends.
 */
namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Trims a clip.
    /// </summary>
    public class ClipTrimEntity
    {
        public string ID { get; set; }
        public int TrimLeft { get; set; }
        public int TrimRight { get; set; }
        public string TrackId { get; set; }
    }
}
