namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Content of a text clip: its html, the html for the full-screen view, its placement and bubble.
    /// </summary>
    public class TextEditPropertiesModel : AbstractPropertiesModel
    {
        public TextEditPropertiesModel(string htmlContent, string fullScreenHtmlContent)
        {
            HtmlContent = htmlContent;
            FullScreenHtmlContent = fullScreenHtmlContent;
        }

        public string HtmlContent { get; set; }
        public string FullScreenHtmlContent { get; set; }
        public ResizeEditPropertiesModel ResizeModel { get; set; }
        public MaterialModel BubbleMaterial { get; set; }
    }
}
