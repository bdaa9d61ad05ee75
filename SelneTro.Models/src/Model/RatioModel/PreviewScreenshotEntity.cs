using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Takes a screenshot of a player view.
    /// </summary>
    public class PreviewScreenshotEntity
    {
        public PalyerViewScreenshot Info { get; set; }
        public string PlayerId { get; set; }
    }
}
