namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A circle element: centre and radius.
    /// </summary>
    public class SvgCircleModel : SvgItemBase
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Radius { get; set; }
    }
}
