/*
 * Holds the clip id, track id and speed for an audio speed edit. These are copied into a new
 * ClipSpeedEditEntity, with Id renamed to ID.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio
{
    public class SpeedAudioTrackItemDto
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
