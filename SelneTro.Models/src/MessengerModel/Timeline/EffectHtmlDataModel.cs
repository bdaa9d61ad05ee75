/*
 * Carries one effect's placement for the html edit as plain settable data: flips, offsets,
 * rotation, separate X and Y scales, zIndex for stacking, the original image width and height, and
 * its Src, alongside Id and mainId.
 */
namespace SelneTro.Models.MessengerModel.Timeline
{
    /// <summary>
    /// An effect shown in the html edit.
    /// </summary>
    public class EffectHtmlDataModel
    {
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }
        public string Id { get; set; }
        public string mainId { get; set; }
        public double OffsetXPercent { get; set; }
        public double OffsetYPercent { get; set; }
        public double OriginalImageHeight { get; set; }
        public double OriginalImageWidth { get; set; }
        public double Rotation { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public int zIndex { get; set; }
        public string Src { get; set; }
    }
}
