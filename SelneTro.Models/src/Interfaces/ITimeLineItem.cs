using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Interfaces
{
    /// <summary>
    /// An item of the simple-mode timeline.
    /// </summary>
    public interface ITimeLineItem : ISelectable
    {
        object ContentData { get; }
        TimeLineItemType TimeLineItemType { get; }
    }
}
