/*
 * Crops the clip named by ID on TrackId. The four edges and RatioMode are strings, so the number
 * format is up to the code that reads them.
 */
namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Crops a clip.
    /// </summary>
    public class CropEditEntity
    {
        public string Bottom { get; set; }
        public string ID { get; set; }
        public string Left { get; set; }
        public string RatioMode { get; set; }
        public string Right { get; set; }
        public string Top { get; set; }
        public string TrackId { get; set; }
    }
}
