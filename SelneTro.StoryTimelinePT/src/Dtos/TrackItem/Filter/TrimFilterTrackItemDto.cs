/*
 * Holds a filter clip id with left and right trim amounts, copied unchanged into a new
 * ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter
{
    public class TrimFilterTrackItemDto
    {
        public string Id { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// Assigns only ID and the two trim values, so the clip is named by ID alone.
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
