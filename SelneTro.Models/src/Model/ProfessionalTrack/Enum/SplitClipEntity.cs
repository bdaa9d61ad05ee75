using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.ProfessionalTrack.Enum
{
    /// <summary>
    /// A timeline item to split.
    /// </summary>
    public class SplitClipEntity
    {
        public TimeLineItemType ElementType { get; set; }
        public string ID { get; set; }
        public string TrackId { get; set; }
    }
}
