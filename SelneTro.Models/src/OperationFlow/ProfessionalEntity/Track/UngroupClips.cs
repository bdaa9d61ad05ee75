namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Track
{
    /// <summary>
    /// Usage record: clips ungrouped.
    /// </summary>
    public class UngroupClips
    {
    }
}
