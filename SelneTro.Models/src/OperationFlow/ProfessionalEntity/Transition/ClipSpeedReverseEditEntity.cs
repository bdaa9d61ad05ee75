namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Changes speed and reverse of a clip.
    /// </summary>
    public class ClipSpeedReverseEditEntity
    {
        public string ID { get; set; }
        public bool Reverse { get; set; }
        public double Speed { get; set; }
        public string TrackId { get; set; }
    }
}
