namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Rotation and flips of a simple-mode media clip.
    /// </summary>
    public class MedisRotationEditPropertiesModel : AbstractPropertiesModel
    {
        public bool FlipH { get; set; }
        public bool FlipV { get; set; }
        public int MediaRotation { get; set; }
    }
}
