namespace SelneTro.ProjectService.TrackOper.Logic.AspectRatio
{
    /// <summary>
    /// Aspect ratio of the current project, as the simple-track mode names it.
    /// </summary>
    public class AspectRatioLogic : ProfessionalTrack.Logic.AspectRatio.AspectRatioLogic
    {
    }
}
