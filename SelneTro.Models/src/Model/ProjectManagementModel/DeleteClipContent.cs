namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// A clip to delete from the simple-mode timeline.
    /// </summary>
    public class DeleteClipContent
    {
        public string ClipID { get; set; }
        public int Index { get; set; }
        public string TrackID { get; set; }
    }
}
