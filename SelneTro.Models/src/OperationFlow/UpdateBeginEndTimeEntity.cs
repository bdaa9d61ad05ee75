using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// An element whose begin and end time changed.
    /// </summary>
    public class UpdateBeginEndTimeEntity
    {
        public ContentBase Element { get; set; }
        public TimeLineItemType ElementType { get; set; }
    }
}
