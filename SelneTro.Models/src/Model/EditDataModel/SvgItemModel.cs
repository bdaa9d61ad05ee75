namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A shape item of a template.
    /// </summary>
    public class SvgItemModel : EditItemBase
    {
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        public double Opacity { get; set; }
        public string Background { get; set; }
    }
}
