/*
 * Carries an image clip trim and converts it to a ClipTrimEntity. Unlike the main-track variant,
 * it also copies TrackId, and TrimLeft and TrimRight pass through unchanged.
 */
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Image
{
    public class TrimImageTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }

        public ClipTrimEntity ConvertToClipTrimEntity()
        {
            return new ClipTrimEntity()
            {
                ID = Id,
                TrackId = TrackId,
                TrimLeft = TrimLeft,
                TrimRight = TrimRight
            };
        }
    }
}
