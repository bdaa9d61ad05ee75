namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Opens the engine player in a window.
    /// </summary>
    public class PreviewOpenMovieRequestEntity
    {
        public System.Drawing.Size FullScreenBound { get; set; }
        public string PlayerId { get; set; }
        public string Profile { get; set; }
        public System.Drawing.Size ViewSize { get; set; }
        public int WndHanle { get; set; }
    }
}
