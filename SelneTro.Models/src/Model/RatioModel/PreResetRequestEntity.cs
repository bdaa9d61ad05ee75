namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Resets a player.
    /// </summary>
    public class PreResetRequestEntity
    {
        public string PlayerId { get; set; }
    }
}
