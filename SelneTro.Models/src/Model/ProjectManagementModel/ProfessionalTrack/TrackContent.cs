using System.Collections.Generic;
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// A track of the professional editing mode and its segments.
    /// </summary>
    public class TrackContent
    {
        /// <param name="trackType">kind of track</param>
        /// <param name="trackKey">track id, e.g. "Track1"</param>
        public TrackContent(TrackType trackType, string trackKey, bool isMet)
        {
            TrackType = trackType;
            ID = trackKey;
        }

        public string ID { get; set; }
        public TrackType TrackType { get; set; }
        public int Level { get; set; }
        public bool IsLocked { get; set; }
        public List<Segment> Segments { get; set; } = new List<Segment>();

        /// <summary>
        /// An audio track.
        /// </summary>
        public bool IsAudio => TrackType == TrackType.Audio;
    }
}
