namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Track
{
    /// <summary>
    /// Locks or unlocks a track.
    /// </summary>
    public class LockTrackEntity
    {
        public bool IsLocked { get; set; }
        public string TrackId { get; set; }
    }
}
