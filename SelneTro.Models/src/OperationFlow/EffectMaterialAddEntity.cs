namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Adds an effect, filter or motion material to a track or clip.
    /// </summary>
    public class EffectMaterialAddEntity
    {
        public MaterialModel Material { get; set; }
        public int BeginTime { get; set; }
        public string[] SelectedTrackItemsIds { get; set; }
        public string ClipID { get; set; }
        public string TrackId { get; set; }
    }
}
