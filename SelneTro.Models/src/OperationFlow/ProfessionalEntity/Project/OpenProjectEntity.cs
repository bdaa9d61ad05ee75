namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Project
{
    /// <summary>
    /// Opens a project file.
    /// </summary>
    public class OpenProjectEntity
    {
        public string FileName { get; set; }
        public bool IsAutoSave { get; set; }
    }
}
