using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// An element of the preview edit.
    /// </summary>
    public class PreviewEditItemEntity
    {
        public ContentBase Element { get; set; }
        public TimeLineItemType ElementType { get; set; }
        public bool IsLocked { get; set; }
    }
}
