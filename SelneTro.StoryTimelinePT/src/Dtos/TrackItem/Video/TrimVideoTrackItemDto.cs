/*
 * Holds a video clip id, its track id and left and right trim amounts, and copies them into a
 * ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class TrimVideoTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// Unlike the other trim requests, this one also sets TrackId on the entity, along with ID
        /// and both trim values.
        /// </summary>
        public SelneTro.Models.OperationFlow.ClipTrimEntity ConvertToClipTrimEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipTrimEntity()
            {
                ID = Id,
                TrackId = TrackId,
                TrimLeft = TrimLeft,
                TrimRight = TrimRight
            };
        }
    }
}
