/*
 * Carries a transition removal and converts it to a DeleteClipEntity.
 */
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Transition
{
    public class RemoveTransitionTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        /// <summary>
        /// ElementType is always TimeLineItemType.特技效果, so this DTO needs no type field of its own.
        /// </summary>
        public DeleteClipEntity ConvertToDeleteClipEntity()
        {
            return new DeleteClipEntity()
            {
                ID = Id,
                TrackId = TrackId,
                ElementType = TimeLineItemType.特技效果
            };
        }
    }
}
