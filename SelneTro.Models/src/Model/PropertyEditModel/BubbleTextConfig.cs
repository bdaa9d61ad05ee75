namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Layout of a text inside its bubble background.
    /// </summary>
    public class BubbleTextConfig
    {
        public string Alignment { get; set; }
        public string BubbleContentRec { get; set; }
        public string BubbleOriginalSize { get; set; }
        public string ScaleX { get; set; }
        public string ScaleY { get; set; }
        public string TransformX { get; set; }
        public string TransformY { get; set; }
    }
}
