namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Track
{
    /// <summary>
    /// Usage record: clips grouped.
    /// </summary>
    public class GroupClips
    {
    }
}
