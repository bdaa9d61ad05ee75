namespace SelneTro.UICommon.Helper.TimeLineItemHelper
{
    /// <summary>
    /// An element's placement as the HTML previewer reports it (JSON names as sent).
    /// </summary>
    public class HtmlPreviewerBaseData
    {
        #region Properties
        public string id { get; set; }
        public double scaleX { get; set; }
        public double scaleY { get; set; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public int rotation { get; set; }
        public double offsetXPercent { get; set; }
        public double offsetYPercent { get; set; }
        #endregion
    }
}
