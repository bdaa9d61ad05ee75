using System.Collections.Generic;

namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A group of template items moved and selected as one.
    /// </summary>
    public class SvgGroupModel : EditItemBase
    {
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        public double Opacity { get; set; }
        public string Background { get; set; }
        public IEnumerable<EditItemBase> SvgItemList { get; set; }
    }
}
