namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// A transition to delete from the simple-mode timeline.
    /// </summary>
    public class DeleteTransitionContent
    {
        public string TrackID { get; set; }
        public string TrackType { get; set; }
        public string TransitionID { get; set; }
    }
}
