namespace SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste
{
    /// <summary>
    /// Usage record: clips copied on the timeline.
    /// </summary>
    public class GaClipCopy
    {
    }
}
