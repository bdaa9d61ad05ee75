/*
 * Holds a video clip id with left and right trim amounts, copied into a new ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Video
{
    public class MainTrimVideoTrackItemDto
    {
        public string Id { get; set; }
        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// Only ID and the two trim values are set, unlike TrimVideoTrackItemDto, which also passes
        /// a track id.
        /// </summary>
        public SelneTro.Models.OperationFlow.ClipTrimEntity ConvertToClipTrimEntity()
        {
            return new SelneTro.Models.OperationFlow.ClipTrimEntity()
            {
                ID = Id,
                TrimLeft = TrimLeft,
                TrimRight = TrimRight
            };
        }
    }
}
