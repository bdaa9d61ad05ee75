using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using System.Collections.Generic;

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// Open projects, their files on disk and the recent-project list.
    /// </summary>
    public interface IProjectManager
    {
        /// <summary>
        /// The project being edited, or null.
        /// </summary>
        ProjectManagementModel CurrentProject { get; }

        ProjectManagementModel CreateProject(AspectRatioModel ratioModel, string projectType = "ProfessionalTrack Mode");

        bool OpenProject(string projectFile, out ProjectManagementModel projectModel, out string error);

        bool SaveProject(string savePath, ProjectManagementModel projectModel, out string error);

        bool SaveAsProject(string savePath, ProjectManagementModel projectModel, out string error);

        bool AutoSaveProject(ProjectManagementModel projectModel, out string error);

        void SetCurrentProject(string projectId);

        void RemoveProject(string projectId);

        void SetProjectChanged(string projectId, bool changed);

        /// <summary>
        /// Closes the current project (drops its auto-save entry).
        /// </summary>
        void Close();

        /// <summary>
        /// Marks the materials whose files are gone; returns them.
        /// </summary>
        List<MaterialModel> MarkNotFound(string projectId);

        void DeleteMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials);

        void DeleteAutoSaveProject(string backupProject = "Project");

        /// <summary>
        /// The <paramref name="topN"/> most recently written projects, newest first.
        /// </summary>
        List<RecentProjectModel> GetTopN(int topN);
    }
}
