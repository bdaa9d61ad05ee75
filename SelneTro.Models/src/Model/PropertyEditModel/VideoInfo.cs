namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Display size of a video.
    /// </summary>
    public class VideoInfo
    {
        public double DispHeight { get; set; }
        public double DispWidth { get; set; }
    }
}
