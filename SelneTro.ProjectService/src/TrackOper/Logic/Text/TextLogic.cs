namespace SelneTro.ProjectService.TrackOper.Logic.Text
{
    /// <summary>
    /// Simple-track text clips.
    /// </summary>
    public class TextLogic : LegacyAttachLogicBase
    {
    }
}
