namespace SelneTro.Models.Model.EditDataModel
{
    /// <summary>
    /// A path element (path data).
    /// </summary>
    public class SvgPathModel : SvgItemBase
    {
        public string Data { get; set; }
    }
}
