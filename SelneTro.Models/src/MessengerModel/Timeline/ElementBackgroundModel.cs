namespace SelneTro.Models.MessengerModel.Timeline
{
    /// <summary>
    /// Background image of an element in the html edit.
    /// </summary>
    public class ElementBackgroundModel
    {
        public string src { get; set; }
        public string id { get; set; }
    }
}
