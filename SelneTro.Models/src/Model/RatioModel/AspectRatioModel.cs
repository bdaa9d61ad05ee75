namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// An aspect ratio (RatioX:RatioY) and the resolution used for it.
    /// </summary>
    public class AspectRatioModel
    {
        /// <summary>
        /// No ratio set.
        /// </summary>
        public static AspectRatioModel Empty { get; } = new AspectRatioModel();

        public string Name { get; set; }
        public int RatioX { get; set; }
        public int RatioY { get; set; }
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }
    }
}
