using System.Collections.Generic;
using SelneTro.Models.Model.ProfessionalTrack.Enum;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// A track of the simple editing mode and its clips.
    /// </summary>
    public class AddTrackContent
    {
        public AddTrackContent(TrackType trackType, string trackId)
        {
            TrackType = trackType;
            TrackID = trackId;
        }

        public TrackType TrackType { get; set; }
        public string TrackID { get; set; }
        public int Level { get; set; }
        public List<AddClipContent> Segments { get; set; } = new List<AddClipContent>();
    }
}
