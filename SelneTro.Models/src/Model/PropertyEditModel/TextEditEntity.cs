using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Edit of a text clip: its properties before and after.
    /// </summary>
    public class TextEditEntity
    {
        public AddClipContent ClipContent { get; set; }
        public TextEditPropertiesModel DesEditProperties { get; set; }
        public TextEditPropertiesModel SrcEditProperties { get; set; }
    }
}
