/*
 * Holds the clip id, track id and speed for a video speed edit. These are copied into a new
 * ClipSpeedEditEntity, with Id renamed to ID.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class SpeedVideoTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// Passed to the entity as given, with no range check here.
        /// </summary>
        public double Speed { get; set; }
        public SelneTro.Models.OperationFlow.ClipSpeedEditEntity ConvertToClipSpeedEditEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipSpeedEditEntity()
            {
                ID = Id,
                TrackId = TrackId,
                Speed = Speed
            };
        }
    }
}
