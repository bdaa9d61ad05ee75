namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Playback speed of a clip and whether it plays reversed.
    /// </summary>
    public class SpeedEditPropertiesModel : AbstractPropertiesModel
    {
        public SpeedEditPropertiesModel()
        {
        }

        public SpeedEditPropertiesModel(double mediaSpeed, bool mediaIsReverse)
        {
            MediaSpeed = mediaSpeed;
            MediaIsReverse = mediaIsReverse;
        }

        public double MediaSpeed { get; set; }
        public bool MediaIsReverse { get; set; }
        public bool IsAudio { get; set; }
    }
}
