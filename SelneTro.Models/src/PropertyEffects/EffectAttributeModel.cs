using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.PropertyEffects
{
    /// <summary>
    /// Colour and orientation attributes of a clip and the filters that carry them.
    /// </summary>
    public class EffectAttributeModel
    {
        #region Properties

        /// <summary>
        /// Name of the LUT applied to the clip.
        /// </summary>
        public string LUT3D { get; set; }
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public bool FlipH { get; set; }
        public bool FlipV { get; set; }
        /// <summary>
        /// LUT file paths known to the clip (a List&lt;object&gt;).
        /// </summary>
        public object LUTS { get; set; } = new List<object>();
        public AddFilterContent FilterBsc { get; set; }
        public AddFilterContent LutFilter { get; set; }
        public AddFilterContent FilterRotate { get; set; }
        public AddFilterContent FilterFlipH { get; set; }
        public AddFilterContent FilterFlipV { get; set; }

        #endregion

        /// <summary>
        /// The LUT file of LUTS whose name is LUT3D; null when there is none.
        /// </summary>
        public string GetLUTByName()
        {
            var luts = LUTS as IEnumerable<object>;
            return luts?.Select(t => t?.ToString())
                .FirstOrDefault(t => !string.IsNullOrEmpty(t) && Path.GetFileNameWithoutExtension(t) == LUT3D);
        }
    }
}
