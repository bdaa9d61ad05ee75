using System.Globalization;
using System.Linq;
using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 图片对象数据模型: placement of an image-like object in the html editor (the clip's resize values)
    /// </summary>
    public class ImageObjectDataModel
    {
        public string Id { get; set; }

        public ObjectType Type { get; set; } = ObjectType.Image;

        public double OffsetXPercent { get; set; }

        public double OffsetYPercent { get; set; }

        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        /// <summary>
        /// 旋转角度（度）
        /// </summary>
        public double Rotation { get; set; }

        public bool FlipX { get; set; }

        public bool FlipY { get; set; }

        public double OriginalImageWidth { get; set; }

        public double OriginalImageHeight { get; set; }

        /// <summary>
        /// 背景图（data url）
        /// </summary>
        public string Src { get; set; }

        public int zIndex { get; set; }

        /// <summary>
        /// 虚拟对象: built only for the text panel, not shown as a selectable object
        /// </summary>
        public bool? IsVirtual { get; set; }

        /// <summary>
        /// 修复裁剪信息: the original size becomes the part the clip's "Crop" filter keeps. The filter
        /// holds fractions of the full size times 10000, e.g. width 1920 with left "1000" and right
        /// "500" keeps 1920 - 192 - 96 = 1632.
        /// </summary>
        public void FixCrop(ContentBase clipContent)
        {
            var crop = clipContent?.EffectIds?.FirstOrDefault(t => t.Title == "Crop");
            if (crop?.Property == null)
            {
                return;
            }
            double Fraction(string key) => crop.Property.TryGetValue(key, out var value)
                ? double.Parse(value.ToString(), CultureInfo.InvariantCulture) / 10000d
                : 0d;

            OriginalImageWidth = (int)(OriginalImageWidth * (1 - Fraction("left") - Fraction("right")));
            OriginalImageHeight = (int)(OriginalImageHeight * (1 - Fraction("top") - Fraction("bottom")));
        }
    }
}
