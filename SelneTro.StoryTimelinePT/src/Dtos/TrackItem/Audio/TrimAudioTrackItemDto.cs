/*
 * Holds a clip id and left and right trim amounts for an audio trim, copied unchanged into a
 * ClipTrimEntity.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Audio
{
    public class TrimAudioTrackItemDto
    {
        public string Id { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }
        /// <summary>
        /// No track id is assigned, so the entity names the clip by ID alone.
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
