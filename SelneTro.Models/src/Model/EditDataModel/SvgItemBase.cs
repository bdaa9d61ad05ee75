namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A drawn element of a shape item.
    /// </summary>
    public class SvgItemBase
    {
        public string Fill { get; set; }
        public string Stroke { get; set; }
        public double StrokeWidth { get; set; }
    }
}
