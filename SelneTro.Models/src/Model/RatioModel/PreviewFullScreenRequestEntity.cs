namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Shows a player full screen.
    /// </summary>
    public class PreviewFullScreenRequestEntity
    {
        public int Frame { get; set; }
        public int Height { get; set; }
        public string PlayerId { get; set; }
        public int Width { get; set; }
        public int WndHanle { get; set; }
    }
}
