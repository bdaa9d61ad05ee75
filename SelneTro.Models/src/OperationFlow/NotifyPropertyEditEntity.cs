using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Tells the property editor which element to show.
    /// </summary>
    public class NotifyPropertyEditEntity
    {
        public bool DoubClick { get; set; }
        public string Id { get; set; }
        public TimeLineItemType ElementType { get; set; }
    }
}
