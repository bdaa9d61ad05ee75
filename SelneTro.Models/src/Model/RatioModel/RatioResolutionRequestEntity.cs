namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Fits a size into an aspect ratio.
    /// </summary>
    public class RatioResolutionRequestEntity
    {
        public System.Drawing.Size RatioSize { get; set; }
        public System.Drawing.Size SrcSize { get; set; }
    }
}
