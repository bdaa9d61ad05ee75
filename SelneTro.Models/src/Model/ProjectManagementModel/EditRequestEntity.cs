namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// Elements to show in the simple-mode preview edit.
    /// </summary>
    public class EditRequestEntity
    {
        public object EditElementList { get; set; }
        public object SelectionElementList { get; set; }
    }
}
