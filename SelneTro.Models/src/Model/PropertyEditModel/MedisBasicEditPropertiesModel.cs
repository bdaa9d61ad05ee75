namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Colour, LUT, effect and motion of a simple-mode media clip.
    /// </summary>
    public class MedisBasicEditPropertiesModel : AbstractPropertiesModel
    {
        public LabelledValue<string> LUTItem { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public double Frames { get; set; }
        public MaterialModel EffectMaterialModel { get; set; }
        public bool IsApplyAll { get; set; }
        public MaterialModel MotionMaterialModel { get; set; }
    }
}
