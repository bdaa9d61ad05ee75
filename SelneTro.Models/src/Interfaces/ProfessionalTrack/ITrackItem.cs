using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.Models.Interfaces.ProfessionalTrack
{
    /// <summary>
    /// An item of the professional timeline.
    /// </summary>
    public interface ITrackItem
    {
        TrackItemType TrackItemType { get; }
        string Id { get; }
    }
}
