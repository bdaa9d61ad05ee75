namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Track
{
    /// <summary>
    /// Updates the time tick marker of the timeline.
    /// </summary>
    public class TrackTimeTickMarkerUpdateModel
    {
        public int? CurrentFrameIndex { get; set; }
        public bool CanShow { get; set; }
    }
}
