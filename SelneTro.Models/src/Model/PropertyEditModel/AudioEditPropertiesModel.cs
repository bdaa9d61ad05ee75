namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Audio properties of a clip: fade in/out lengths (frames) and volume gain.
    /// </summary>
    public class AudioEditPropertiesModel : AbstractPropertiesModel
    {
        public AudioEditPropertiesModel(int fadeIn, int fadeOut, string volumeGain)
        {
            FadeIn = fadeIn;
            FadeOut = fadeOut;
            VolumeGain = volumeGain;
        }

        public int FadeIn { get; set; }
        public int FadeOut { get; set; }
        public string VolumeGain { get; set; }
    }
}
