/*
 * Carries a track item selection event, including whether it was a double click, and converts it
 * to the NotifyPropertyEditEntity the operation flow expects, with the item type mapped through
 * ParseToTimeLineItemType.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.OperationFlow;

namespace SelneTro.StoryTimelinePT.Dtos.TrackItem.Common
{
    public class TrackItemSelectedNotifyDto
    {
        public string Id { get; set; }

        public TrackItemType TrackItemType { get; set; }

        /// <summary>
        /// 是否是双击
        /// </summary>
        public bool DoubClick { get; set; }

        public NotifyPropertyEditEntity ConvertToNotifyPropertyEditEntity()
        {
            return new NotifyPropertyEditEntity { Id = Id, ElementType = TrackItemType.ParseToTimeLineItemType(), DoubClick = DoubClick };
        }
    }
}
