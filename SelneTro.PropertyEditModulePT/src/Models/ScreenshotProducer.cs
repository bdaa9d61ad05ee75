namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 截图对象: a clip of the player whose frame the screenshot writes to {ID}.png
    /// </summary>
    public class ScreenshotProducer
    {
        public string ID { get; set; }

        public string TrackID { get; set; }
    }
}
