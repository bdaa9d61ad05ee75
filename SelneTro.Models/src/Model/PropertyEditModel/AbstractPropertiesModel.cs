namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Base of the property values an edit changes (kept before and after for undo).
    /// </summary>
    public class AbstractPropertiesModel
    {
        /// <summary>
        /// Id of the edited element.
        /// </summary>
        public string Id { get; set; }
    }
}
