/*
 * Public project-manager facade that keeps open projects in WorkProjectManager, persists them
 * through ProjectStorage, records saves with RecentProjectManager and reports missing materials
 * through MaterialNotFoundMark. Opening, saving and the re-keying in SaveAsProject run under one
 * static lock. A user save first writes the auto-save file through ProjectStorage and then copies
 * it to the chosen path, so the model's auto-save location must already be set. Open and save
 * failures come back as false rather than as exceptions, and the save paths restore the model's
 * save state when they fail.
 */
using SelneTro.LogFactory;
using SelneTro.Common.Base;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.Collections.Generic;
using System.Windows;
using SelneTro.Models.Model.RatioModel;
using SelneTro.StorageService.Services;
using SelneTro.StorageService.Services.MaterialNotFound;
using SelneTro.StorageService.Services.ProjectStorage;
using SelneTro.StorageService.Services.RecentProject;
using DependencyInjection = SelneTro.DependencyInjection.ApplicationServiceExtensions;
using System.Windows.Controls;
using SelneTro.Common.Utls;
using SelneTro.Models;
using System.IO;

namespace SelneTro.StorageService.Impl
{
    /// <summary>
    /// ProjectManagerImpl
    /// </summary>
    public class ProjectManagerImpl : IProjectManager
    {
        /// <summary>
        /// Static, so opens and saves made through any ProjectManagerImpl instance share this one
        /// lock.
        /// </summary>
        private static object _lockObject = new object();

        /// <summary>
        /// Looked up from the application's service provider on every access; it may be null, hence
        /// the null-conditional calls.
        /// </summary>
        private ILog _logger => DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(Application.Current);
        private RecentProjectManager _recentProjectManager;
        private readonly WorkProjectManager _workProjectManager;
        private readonly ProjectStorage _projectStorage;
        private readonly MaterialNotFoundMark _materialNotFoundMark;

        public ProjectManagerImpl()
        {
            _workProjectManager = new WorkProjectManager();
            _projectStorage = new ProjectStorage();
            _materialNotFoundMark = new MaterialNotFoundMark();
            _recentProjectManager = new RecentProjectManager();
        }

#region Project


        public void Close()
        {
            _recentProjectManager.Delete(CurrentProject);
        }
        /// <summary>
        /// Returns null for an unknown project id, and otherwise the list from
        /// MaterialNotFoundMark, which may be empty.
        /// </summary>
        public List<MaterialModel> MarkNotFound(string projectId)
        {
            var project = _workProjectManager.Get(projectId);
            if (project != null)
            {
                return _materialNotFoundMark.Mark(project);
            }
            return null;
        }

        public bool OpenProject(string projectFile, out ProjectManagementModel projectModel, out string error)
        {
            projectModel = null;
            error = string.Empty;

            try
            {
                
                // Runs outside the lock, before the new project is opened. The opened project is
                // registered under its Id but is not made current here.
                _recentProjectManager.Delete(CurrentProject);
                lock (_lockObject)
                {
                    if (!_projectStorage.OpenProject(projectFile, out projectModel, out error))
                    {
                        return false;
                    }
                    var projectId = projectModel.Id;
                    _workProjectManager.Add(projectId, projectModel);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions, including the one ProjectStorage rethrows, become a false result
                // carrying their message.
                error = ex.Message;
                _logger?.Log(LogType.Error, $"OpenProject fail[{projectFile}]." + ex.Message);
                return false;
            }
            
        }

        public bool SaveProject(string savePath, ProjectManagementModel projectModel, out string error)
        {
            error = string.Empty;
            try
            {
                lock (_lockObject)
                {
                    _logger?.Log(LogType.Info, $"start save project[{savePath}]");

                    // Saved, Changed and SavePath are set before Save because Save serializes the
                    // model, so the written file carries the saved state and the new path. The
                    // originals are kept to roll back if writing or copying fails. Name comes from
                    // the file name, e.g. "Trip" for Trip.mmm.
                    var orgSaved = projectModel.Saved;
                    var orgChange = projectModel.Changed;
                    var orgSavePath = projectModel.SavePath;
                    var projectName = Path.GetFileNameWithoutExtension(savePath);
                    projectModel.Name = projectName;
                    projectModel.Saved = true;
                    projectModel.Changed = false;
                    projectModel.SavePath = savePath;

                    if (!Save(projectModel, out error))
                    {
                        projectModel.Saved = orgSaved;
                        projectModel.Changed = orgChange;
                        projectModel.SavePath = orgSavePath;
                        return false;
                    }

                    // The auto-save file now matches the model, so AutoSaveProject skips until the
                    // project changes again.
                    projectModel.AutoSaved = true;

                    var sourceFileName = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
                    try
                    {
                        _logger?.Log(LogType.Info, $"Copy mmm file[{sourceFileName}] to [{savePath}]");
                        // Overwrites any existing file at savePath with the freshly written
                        // auto-save file.
                        File.Copy(sourceFileName, savePath, true);

                        _recentProjectManager.Save(projectModel);
                    }
                    catch (Exception ex)
                    {
                        _logger?.Log(LogType.Error, $"SaveProject Copy project file to savePath fail."
                                                   + $"sourceFileName={sourceFileName},destFileName={savePath}", ex);
                        projectModel.Saved = orgSaved;
                        projectModel.Changed = orgChange;
                        projectModel.SavePath = orgSavePath;
                        error = ex.Message;
                        return false;
                    }


                    _logger?.Log(LogType.Info, $"end save project[{savePath}]");
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"SaveProject[{projectModel.Name}] fail[{savePath}]." + ex.Message);
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Gives the model a new GUID id and rewrites the auto-save folder with it before a normal
        /// SaveProject; e.g. ...\42_auto becomes ...\&lt;new id&gt;_auto, and Replace swaps every
        /// occurrence of the old id in the path. On success the old folder is deleted, the registry
        /// is re-keyed and the new id is made current. On failure the id, folder and SavePath are
        /// restored.
        /// </summary>
        public bool SaveAsProject(string savePath, ProjectManagementModel projectModel, out string error)
        {
            var projectId = projectModel.Id;
            var autoSaveDirectory = projectModel.AutoSaveDirectory;
            var lastSavePath = projectModel.SavePath;
            projectModel.Id = System.Guid.NewGuid().ToString();
            projectModel.AutoSaveDirectory = autoSaveDirectory.Replace(projectId, projectModel.Id);
            projectModel.SavePath = savePath;

            var ret= SaveProject(savePath, projectModel, out error);
            if (ret)
            {
                // When saving over the same file as before, the old id's recent entry is removed,
                // leaving the one SaveProject recorded under the new id.
                if (!string.IsNullOrWhiteSpace(lastSavePath) && lastSavePath == savePath)
                {
                    _recentProjectManager.DeleteLastProjectById(projectId);
                }

                if (Directory.Exists(autoSaveDirectory))
                {
                    Directory.Delete(autoSaveDirectory, true);
                }
                lock (_lockObject)
                {
                    _workProjectManager.Remove(projectId);
                    _workProjectManager.Add(projectModel.Id, projectModel);
                    SetCurrentProject(projectModel.Id);
                }
            }
            else
            {
                projectModel.Id = projectId;
                projectModel.AutoSaveDirectory = autoSaveDirectory;
                projectModel.SavePath = lastSavePath;
            }

            return ret;
        }

        public bool AutoSaveProject(ProjectManagementModel projectModel, out string error)
        {
            error = string.Empty;
            string projectFileAddress = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
            try
            {
                // Cheap check outside the lock, repeated inside it because another thread may have
                // saved between the two checks. Only the auto-save file is written: Saved and
                // SavePath are untouched and nothing is copied to the user's path.
                if (projectModel.AutoSaved || !projectModel.Changed)
                {
                    return true;
                }
               
                lock (_lockObject)
                {
                    if (projectModel.AutoSaved || !projectModel.Changed)
                    {
                        return true;
                    }
                
                    _logger?.Log(LogType.Info, $"start auto save project[{projectFileAddress}]");
                    if (Save( projectModel, out error))
                    {
                        projectModel.AutoSaved = true;
                        _recentProjectManager.AutoSave(projectModel);
                
                        _logger?.Log(LogType.Info, $"end auto save project[{projectFileAddress}]");
                        return true;
                    }
                
                    _logger?.Log(LogType.Info, $"auto save project fail.[{projectFileAddress}]:" + error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"AutoSaveProject[{projectModel.Name}] fail[{projectFileAddress}]." + ex.Message);
                return false;
            }
        }

        private bool Save(ProjectManagementModel projectModel,out string error)
        {
            return _projectStorage.SaveProject( projectModel, out error);
        }

        /// <summary>
        /// Like OpenProject, calls Delete on the recent manager with the current project first. It
        /// then registers the new project without making it current or taking the lock.
        /// </summary>
        public ProjectManagementModel CreateProject(AspectRatioModel ratioModel, string projectType= "ProfessionalTrack Mode")
        {
            _recentProjectManager.Delete(CurrentProject);

            ProjectManagementModel projectModel;
            projectModel = _projectStorage.CreateProject(ratioModel, projectType);

            _workProjectManager.Add(projectModel.Id, projectModel);
            return projectModel;
        }

        public ProjectManagementModel Get(string projectId)
        {
            return _workProjectManager.Get(projectId);
        }

        /// <summary>
        /// Resolves the current id through the registry on each access.
        /// </summary>
        public ProjectManagementModel CurrentProject => _workProjectManager.Get(_workProjectManager.CurrentProjectId);

        public void SetCurrentProject(string projectId)
        {
            _workProjectManager.SetCurrentProject(projectId);
        }

        public void RemoveProject(string projectId)
        {
            _workProjectManager.Remove(projectId);
        }
#endregion Project

        public void DeleteAutoSaveProject(string backupProject= "Project")
        {
        }

        public List<RecentProjectModel> GetTopN(int topN)
        {
            return _recentProjectManager.GetTopN(topN);
        }
        /// <summary>
        /// Keeps AutoSaved the inverse of Changed. Passing changed=true clears AutoSaved, so the
        /// next AutoSaveProject writes; changed=false makes it skip. Unknown ids are ignored.
        /// </summary>
        public void SetProjectChanged(string projectId, bool changed)
        {
            var project = _workProjectManager.Get(projectId);
            if (project != null)
            {
                project.AutoSaved = !changed;
                project.Changed = changed;
            }
        }

        public void DeleteMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials)
        {
            _projectStorage.DeleteMaterial(projectModel, materials);
        }
    }
}
