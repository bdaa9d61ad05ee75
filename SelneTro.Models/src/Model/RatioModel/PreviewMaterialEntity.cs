namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>
    /// Previews a material in a player.
    /// </summary>
    public class PreviewMaterialEntity
    {
        public MaterialModel Material { get; set; }
        public string PlayerId { get; set; }
    }
}
