/*
 * Carries the identity of a track item to delete and converts it in two steps: a
 * TrackItemBaseModel is reduced to its id, track id and type, and that DTO then becomes a
 * DeleteClipEntity whose ElementType comes from ParseToTimeLineItemType.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem
{
    public class DeleteTrackItemDto
    {
        public string Id { get; set; }

        public string TrackId { get; set; }

        public TrackItemType TrackItemType { get; set; }

        /// <summary>
        /// Copies only the three identifying fields; no other model state is kept.
        /// </summary>
        public static DeleteTrackItemDto ConvertToDeleteTrackItemDto(TrackItemBaseModel trackItemBaseModel)
        {
            return new DeleteTrackItemDto
            {
                Id = trackItemBaseModel.Id,
                TrackId = trackItemBaseModel.TrackId,
                TrackItemType = trackItemBaseModel.TrackItemType
            };
        }

        public static DeleteClipEntity ConvertToDeleteClipEntity(DeleteTrackItemDto batchDeleteTrackItemDto)
        {
            return new DeleteClipEntity
            {
                ID = batchDeleteTrackItemDto.Id,
                TrackId = batchDeleteTrackItemDto.TrackId,
                ElementType = batchDeleteTrackItemDto.TrackItemType.ParseToTimeLineItemType()
            };
        }
    }
}
