/*
 * Holds an element clip id with left and right trim amounts, copied into a new ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Element
{
    public class TrimElementTrackItemDto
    {
        public string Id { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// Only ID, TrimLeft and TrimRight are set; no track id is assigned.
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
