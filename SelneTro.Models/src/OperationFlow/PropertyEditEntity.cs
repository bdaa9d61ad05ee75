using Newtonsoft.Json.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// An element whose properties the property editor shows.
    /// </summary>
    public class PropertyEditEntity
    {
        public PropertyEditEntity(ContentBase element)
        {
            Element = element;
            ElementType = ElementKind.OfPropertyEdit(element);
        }

        public ContentBase Element { get; }
        public TimeLineItemType ElementType { get; }
        /// <summary>
        /// Data of the text segment the edit starts on (e.g. "segmentIndex").
        /// </summary>
        public JObject TextDataModel { get; set; }
        /// <summary>
        /// Opened by a double click.
        /// </summary>
        public bool DoubClick { get; set; }
    }
}
