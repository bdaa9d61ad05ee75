/*
 * Deletes the element ID on TrackId, with ElementType telling which kind of timeline element it
 * is.
 */
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Deletes a timeline element.
    /// </summary>
    public class DeleteClipEntity
    {
        public string TrackId { get; set; }
        public string ID { get; set; }
        public TimeLineItemType ElementType { get; set; }
    }
}
