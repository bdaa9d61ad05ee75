using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// An element a command selects on the timeline.
    /// </summary>
    public class SelectedOperEntity
    {
        public SelectedOperEntity(ContentBase element)
        {
            Element = element;
            ElementType = ElementKind.OfSelection(element);
        }

        public ContentBase Element { get; }
        public TimeLineItemType ElementType { get; }
    }
}
