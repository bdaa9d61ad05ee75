namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A rectangle element.
    /// </summary>
    public class SvgRectModel : SvgItemBase
    {
        /// <summary>
        /// No checks are made, so any double, negative included, is kept as set.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
