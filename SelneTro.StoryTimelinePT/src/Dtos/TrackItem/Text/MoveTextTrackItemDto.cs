/*
 * Carries a text clip move between tracks and converts it to a ClipMoveEntity, mapping SrcTrackId
 * to TrackId and DestTrackId to DesTrackId and copying Time unchanged.
 */
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Text
{
    public class MoveTextTrackItemDto
    {
        public string Id { get; set; }

        public string SrcTrackId { get; set; }

        public string DestTrackId { get; set; }

        public int Time { get; set; }

        public ClipMoveEntity ConvertToClipMoveEntity()
        {
            return new ClipMoveEntity()
            {
                ID = Id,
                TrackId = SrcTrackId,
                DesTrackId = DestTrackId,
                Time = Time
            };
        }
    }
}
