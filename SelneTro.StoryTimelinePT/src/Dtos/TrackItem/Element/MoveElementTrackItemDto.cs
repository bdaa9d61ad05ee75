/*
 * Describes moving an element clip between tracks to a given time, and maps it to a
 * ClipMoveEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Element
{
    public class MoveElementTrackItemDto
    {
        public string Id { get; set; }

        public string SrcTrackId { get; set; }

        public string DestTrackId { get; set; }

        public int Time { get; set; }
        /// <summary>
        /// SrcTrackId becomes TrackId and DestTrackId becomes DesTrackId on the entity; Id becomes
        /// ID.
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
