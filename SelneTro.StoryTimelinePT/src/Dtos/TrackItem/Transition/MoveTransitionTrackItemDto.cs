/*
 * Carries a transition move between tracks and converts it to a MoveTransitionEntity.
 */
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition
{
    public class MoveTransitionTrackItemDto
    {
        public string Id { get; set; }

        public string FirstTrackItemId { get; set; }

        public string SecondTrackItemId { get; set; }

        public string SrcTrackId { get; set; }

        public string DestTrackId { get; set; }

        /// <summary>
        /// The first and second track item ids map to ClipAID and ClipBID in that order, SrcTrackId
        /// maps to TrackId, and DestTrackId maps to DesTrackId.
        /// </summary>
        public MoveTransitionEntity ConvertToMoveTransitionEntity()
        {
            return new MoveTransitionEntity()
            {
                ID = Id,
                ClipAID = FirstTrackItemId,
                ClipBID = SecondTrackItemId,
                TrackId = SrcTrackId,
                DesTrackId = DestTrackId
            };
        }
    }
}
