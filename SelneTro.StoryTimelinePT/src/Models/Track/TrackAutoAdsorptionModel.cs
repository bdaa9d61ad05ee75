/*
 * Carries settable values with no logic of its own: an id, a start and end frame index, a
 * left-side flag, a distance, a begin-time match flag, a time-tick marker frame index and a
 * horizontal change.
 */
namespace SelneTro.StoryTimelinePT.Models.Track
{
    internal class TrackAutoAdsorptionModel
    {
        public string Id { get; set; }
        public int TrackStartFrameIndex { get; set; }
        public int TrackEndFrameIndex { get; set; }
        public bool IsLeft { get; set; }
        public int Distance { get; set; }

        public bool IsBeginTimeMatch { get; set; }
        public int TrackTimeTickMarkerFrameIndex { get; set; }
        /// <summary>
        /// 水平移动了多少
        /// </summary>
        public double HorizontalChanged { get; set; }
    }
}
