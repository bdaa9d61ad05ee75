/*
 * Builds SegmentCopy values with only the new track, the new begin and end times, and the
 * from-main-track flag set. It passes them, in list order, to
 * ClipRelationalHelper.ClippingAttachSegments, which changes them in place. The test expects a
 * segment that overlaps a main-track segment on the same track to start just after it while
 * keeping its own end. A segment on another track is expected to stay where it is.
 */
using System.Collections.Generic;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// Overlap rule applied when linked clips land on an overlay track (moves, pastes, trims of the main track).
    /// </summary>
    public class ClipRelationalTests
    {
        private static SegmentCopy Segment(string track, int begin, int end, bool fromMain = false)
        {
            return new SegmentCopy { NewTrackId = track, NewBeginTime = begin, NewEndTime = end, AddFromMainTrack = fromMain };
        }

        [Fact]
        public void SegmentFromMainTrackKeepsItsPlaceAndPushesTheNextOne()
        {
            var pre = Segment("Track2", 0, 100, fromMain: true);
            var cur = Segment("Track2", 80, 150);
            var otherTrack = Segment("Track3", 50, 120);

            ClipRelationalHelper.ClippingAttachSegments(new List<SegmentCopy> { pre, cur, otherTrack });

            Assert.Equal((0, 100), (pre.NewBeginTime, pre.NewEndTime));
            // cur overlapped pre from 80 to 100, so its begin moves to 100 + 1 = 101 while its end
            // stays at 150; its span shrinks from 70 to 49 rather than shifting.
            Assert.Equal((101, 150), (cur.NewBeginTime, cur.NewEndTime));
            Assert.Equal((50, 120), (otherTrack.NewBeginTime, otherTrack.NewEndTime));
        }
    }
}
