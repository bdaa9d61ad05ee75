/*
 * Holds a clip id with left and right trim amounts, copied unchanged into a new ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Filter
{
    public class TrimEffectTrackItemDto
    {
        public string Id { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// Assigns only ID and the two trim values; no track id is set.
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
