using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Adds a text clip.
    /// </summary>
    public class TextAddEntity
    {
        public AddClipContent ClipContent { get; set; }
        public string HtmlFile { get; set; }
    }
}
