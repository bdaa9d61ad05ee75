namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// The screenshot of one edited element.
    /// </summary>
    public class EditProducers
    {
        public string Id { get; set; }
        public string ImagePath { get; set; }
    }
}
