/*
 * Declares an empty class with no members, so it adds no behavior.
 */
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Helper
{
    public class AudioTrackItemModelExtension
    {
    }
}
