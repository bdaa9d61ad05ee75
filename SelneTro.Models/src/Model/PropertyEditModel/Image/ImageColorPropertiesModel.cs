using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.PropertyEditModel.Image
{
    /// <summary>
    /// Colour properties of a image clip: brightness, contrast, saturation and LUT.
    /// </summary>
    public class ImageColorPropertiesModel : AbstractPropertiesModel
    {
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public LabelledValue<string> LutItem { get; set; }
        public bool IsApplyAll { get; set; }

        /// <summary>
        /// A snapshot of the clip's current colour properties.
        /// </summary>
        public static ImageColorPropertiesModel CreateImageColorPropertiesModel(AddClipContent clipContent, bool isApplyAll = false)
        {
            var attribute = clipContent.AttributeInfo;
            return new ImageColorPropertiesModel
            {
                Id = clipContent.ID,
                Brightness = attribute?.Brightness ?? 0,
                Contrast = attribute?.Contrast ?? 0,
                Saturation = attribute?.Saturation ?? 0,
                LutItem = new LabelledValue<string>(attribute?.LUT3D, attribute?.GetLUTByName()),
                IsApplyAll = isApplyAll
            };
        }
    }
}
