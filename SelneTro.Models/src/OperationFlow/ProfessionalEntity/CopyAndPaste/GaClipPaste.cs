namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// Usage record: clips pasted on the timeline.
    /// </summary>
    public class GaClipPaste
    {
    }
}
