namespace SelneTro.Models.Model.Crop
{
    /// <summary>
    /// Crop of a clip (edges and ratio mode).
    /// </summary>
    public class CropEditModel
    {
        public string Bottom { get; set; }
        public string Left { get; set; }
        public string RatioMode { get; set; }
        public string Right { get; set; }
        public string Top { get; set; }
        public string CropMaxInfo { get; set; }
    }
}
