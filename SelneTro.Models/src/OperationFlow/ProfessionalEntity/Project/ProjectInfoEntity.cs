/*
 * Project details as display-ready strings, with duration, resolution, frame rate and colour space
 * already formatted as text.
 */
namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Project
{
    /// <summary>
    /// Information shown about the project.
    /// </summary>
    public class ProjectInfoEntity
    {
        /// <summary>
        /// Folder that holds the project.
        /// </summary>
        public string ProjectLocation { get; set; }
        public string Duration { get; set; }
        public string ProjectName { get; set; }
        public string Resolution { get; set; }
        public string FrameRate { get; set; }
        public string ColorSpace { get; set; }
    }
}
