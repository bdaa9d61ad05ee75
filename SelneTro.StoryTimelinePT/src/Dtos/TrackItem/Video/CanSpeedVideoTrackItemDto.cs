/*
 * Holds a video clip id, track id and speed, and copies them into a new CanSpeedEntity; Id becomes
 * ID.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class CanSpeedVideoTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// Passed to the entity with no range check.
        /// </summary>
        public double Speed { get; set; }
        public SelneTro.Models.OperationFlow.CanSpeedEntity ConvertToCanSpeedEntity()
        {
            return new SelneTro.Models.OperationFlow.CanSpeedEntity()
            {
                ID = Id,
                TrackId = TrackId,
                Speed = Speed
            };
        }
    }
}
