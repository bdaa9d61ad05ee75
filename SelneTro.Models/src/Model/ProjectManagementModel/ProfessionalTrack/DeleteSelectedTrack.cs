namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Usage record: a track deleted.
    /// </summary>
    public class DeleteSelectedTrack
    {
    }
}
