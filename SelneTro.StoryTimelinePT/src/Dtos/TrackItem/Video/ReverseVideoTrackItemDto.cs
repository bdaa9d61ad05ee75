/*
 * Names a video clip by id and track id for a reverse edit. Both are copied into a new
 * ClipReverseEditEntity, with Id going to ID.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class ReverseVideoTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }
        public SelneTro.Models.OperationFlow.ClipReverseEditEntity ConvertToClipReverseEditEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipReverseEditEntity()
            {
                ID = Id,
                TrackId = TrackId
            };
        }
    }
}
