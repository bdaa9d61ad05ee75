namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Placement of an element: scale, position, rotation, flips and opacity. A new model is the
    /// element's own placement (unscaled, opaque), as the project upgrade and the text reset use it.
    /// </summary>
    public class ResizeEditPropertiesModel : AbstractPropertiesModel
    {
        public double Scale_X { get; set; } = 1;
        public double Scale_Y { get; set; } = 1;
        public double Transform_X { get; set; }
        public double Transform_Y { get; set; }
        public double Rotate { get; set; }
        public bool Flip_H { get; set; }
        public bool Flip_V { get; set; }
        public double Alpha { get; set; } = 1;
    }
}
