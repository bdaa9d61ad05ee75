using System.Collections.Generic;

namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A shape item made of several drawn elements, with margins around them.
    /// </summary>
    public class SvgBoxModel : SvgItemModel
    {
        public double Margin_Left { get; set; }
        public double Margin_Top { get; set; }
        public double Margin_Right { get; set; }
        public double Margin_Bottom { get; set; }
        public IEnumerable<SvgItemBase> SvgItemList { get; set; }
    }
}
