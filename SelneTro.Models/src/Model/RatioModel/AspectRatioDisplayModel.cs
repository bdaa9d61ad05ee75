namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// An aspect ratio as an item of a ratio list.
    /// </summary>
    public class AspectRatioDisplayModel
    {
        public AspectRatioDisplayModel(AspectRatioModel aspectRatioModel)
        {
            AspectRatioModel = aspectRatioModel;
        }

        public AspectRatioModel AspectRatioModel { get; }
        public string Name => AspectRatioModel?.Name;
        public int RatioX => AspectRatioModel?.RatioX ?? 0;
        public int RatioY => AspectRatioModel?.RatioY ?? 0;
    }
}
