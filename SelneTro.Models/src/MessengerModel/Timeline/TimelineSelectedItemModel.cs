namespace SelneTro.Models.MessengerModel.Timeline
{
    /// <summary>
    /// The timeline item selected.
    /// </summary>
    public class TimelineSelectedItemModel
    {
        public string Id { get; set; }
        public string TrackId { get; set; }
    }
}
