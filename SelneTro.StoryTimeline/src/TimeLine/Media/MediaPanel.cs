using System.Windows.Controls;

namespace SelneTro.StoryTimeline.TimeLine.Media
{
    /// <summary>
    /// The panel of the timeline that holds the media clips; drop points are taken relative to it.
    /// </summary>
    public class MediaPanel : Canvas
    {
    }
}
