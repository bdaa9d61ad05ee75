using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Takes the producer screenshots of a player.
    /// </summary>
    public class ProducersScreenshotEntity
    {
        public ProducersScreenshot Info { get; set; }
        public string PlayerId { get; set; }
    }
}
