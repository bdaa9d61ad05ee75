namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Event sent after a professional-track command ran: what happened and its data.
    /// </summary>
    public class ProfessionalTrackEventEntity
    {
        public ProfessionalTrackEventType EventType { get; set; }
        public object EventData { get; set; }
    }
}
