/*
 * Describes moving a video clip from one track to another at a given time, and maps it to a
 * ClipMoveEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class MoveVideoTrackItemDto
    {
        public string Id { get; set; }

        public string SrcTrackId { get; set; }

        public string DestTrackId { get; set; }

        public int Time { get; set; }

        /// <summary>
        /// The source track goes into TrackId and the destination into DesTrackId; Id becomes ID.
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
