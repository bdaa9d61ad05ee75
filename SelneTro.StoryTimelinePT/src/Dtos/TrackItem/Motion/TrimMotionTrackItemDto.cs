/*
 * Carries a motion clip trim and converts it to a ClipTrimEntity with id and trim amounts only;
 * the entity's TrackId keeps its default.
 */
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Motion
{
    public class TrimMotionTrackItemDto
    {
        public string Id { get; set; }

        public int TrimLeft { get; set; }

        public int TrimRight { get; set; }

        public ClipTrimEntity ConvertToClipTrimEntity()
        {
            return new ClipTrimEntity()
            {
                ID = Id,
                TrimLeft = TrimLeft,
                TrimRight = TrimRight
            };
        }
    }
}
