namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Removes the listeners of a player source.
    /// </summary>
    public class RemovePreviewEvent
    {
        public string PlayerId { get; set; }
        public string Source { get; set; }
    }
}
