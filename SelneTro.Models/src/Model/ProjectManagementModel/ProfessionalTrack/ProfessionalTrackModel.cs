using System.Collections.Generic;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Tracks of the professional editing mode: video/attach tracks and audio tracks.
    /// </summary>
    public class ProfessionalTrackModel
    {
        public List<TrackContent> Tracks { get; set; } = new List<TrackContent>();
        public List<TrackContent> AudioTracks { get; set; } = new List<TrackContent>();
    }
}
