/*
 * Describes moving an audio clip from one track to another at a given time, and maps it to a
 * ClipMoveEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio
{
    public class MoveAudioTrackItemDto
    {
        public string Id { get; set; }

        public string SrcTrackId { get; set; }

        public string DestTrackId { get; set; }

        public int Time { get; set; }

        /// <summary>
        /// SrcTrackId goes into TrackId and DestTrackId into DesTrackId; Id becomes ID.
        /// </summary>
        public SelneTro.Models.OperationFlow.ClipMoveEntity ConvertToClipMoveEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipMoveEntity()
            {
                ID = Id,
                TrackId = SrcTrackId,
                DesTrackId = DestTrackId,
                Time = Time
            };
        }
    }
}
