/*
 * Opens, saves and creates project archives. OpenProject unzips an archive into a throw-away temp
 * folder through ProjectPersist, fixes the save state and name, repairs resources and then derives
 * the auto-save location. SaveProject stamps the running version, recreates the auto-save folder,
 * serializes the model with a binary serializer and zips it, both steps using AutoSaveDirectory
 * and AutoSaveName. CreateAutoSavePath must therefore have run on the model before it is saved.
 * ProjectVersionManage compares stored versions with the running product version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using System.Windows.Documents;
using SelneTro.Common.Utls;
using DependencyInjection = SelneTro.DependencyInjection.ApplicationServiceExtensions;
using System.Windows;
using SelneTro.StorageService.Services.ResourceRepair;
using SelneTro.Common.Base;
using SelneTro.LogFactory;
using SelneTro.Common.Factory;
using SelneTro.Common.Model;
using SelneTro.Communication.ITF;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models;

namespace SelneTro.StorageService.Services.ProjectStorage
{
    class ProjectStorage
    {
        private readonly ILog _logger;
        private readonly ProjectPersist _projectPersist;
        private readonly ProjectVersionManage _projectVersionManage;
        private readonly ProjectResourceRepair _repairProjectResource;
        private readonly ProjectMaterialManager _projectMaterialManager;

        public ProjectStorage()
        {
            _logger = DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            _projectPersist = new ProjectPersist();
            _repairProjectResource = new ProjectResourceRepair();
            _projectVersionManage = new ProjectVersionManage();
            _projectMaterialManager=new ProjectMaterialManager();
        }

        /// <summary>
        /// The temp folder name is a fresh GUID in "n" format (32 hex digits, no dashes), so
        /// concurrent opens do not collide; the finally block deletes it whether the open succeeds,
        /// fails or throws.
        /// </summary>
        public bool OpenProject(string projectZipFile, out ProjectManagementModel projectModel, out string error)
        {
            string tempUnzipProjectPath = Path.Combine(PathUtils.ProjectTempCachPath, Guid.NewGuid().ToString("n"));

            projectModel = null;
            try
            {
                _logger?.Log(LogType.Info, $"start open project[{projectZipFile}]");

                if (_projectPersist.UnzipProject(projectZipFile, tempUnzipProjectPath, out projectModel, out error))
                {
                    // A folder name ending in "_auto" matches the suffix CreateAutoSavePath gives
                    // auto-save folders; such a project is marked unsaved and keeps the SavePath
                    // read from the archive, while any other opened file becomes the save path.
                    if (Path.GetDirectoryName(projectZipFile).EndsWith("_auto"))
                    {
                        projectModel.Saved = false;
                    }
                    else
                    {
                        projectModel.SavePath = projectZipFile;
                    }
                    // Example: opening Trip.mmm from an ordinary folder sets SavePath to it and
                    // gives Name "Trip". From an "_auto" folder, the name comes from the archived
                    // SavePath when set, else from the archive file name.
                    projectModel.Name =
                        !string.IsNullOrEmpty(projectModel.SavePath)
                        ? Path.GetFileNameWithoutExtension(projectModel.SavePath)
                        : Path.GetFileNameWithoutExtension(projectZipFile);


                    _logger?.Log(LogType.Info, $"start Repair project[{projectZipFile}]"); 
                    // Repair runs after the name and save path are settled and before the
                    // auto-save location is derived.
                    _repairProjectResource.Repair(projectModel);

                    _logger?.Log(LogType.Info, $"end open project[{projectZipFile}]");
                    CreateAutoSavePath(projectModel);

                    return true;
                }

                return false;

            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Info, $"open project fail. [{projectZipFile}]:" + ex.Message);
                // Failures are logged at Info level and rethrown; the finally block still removes
                // the temp folder.
                throw ex;
            }
            finally
            {
                //执行完删除临时文件夹的内容
                if (Directory.Exists(tempUnzipProjectPath))
                    Directory.Delete(tempUnzipProjectPath, true);
            }
        }

        /// <summary>
        /// Example: Id "42" and Name "Trip" give folder RecentProjectsCachePath\42_auto and file
        /// Trip.mmm, or Trip.tpl when Type is "Movie Template". An empty name becomes "Untitled"
        /// first.
        /// </summary>
        private void CreateAutoSavePath(ProjectManagementModel projectModel)
        {
            if (string.IsNullOrEmpty(projectModel.Name))
                projectModel.Name = "Untitled";

            
            projectModel.AutoSaveDirectory = Path.Combine(PathUtils.RecentProjectsCachePath, projectModel.Id + "_auto");
            projectModel.AutoSaveName = projectModel.Name + ".mmm";
            if (projectModel.Type == "Movie Template")
            {
                projectModel.AutoSaveName = projectModel.Name + ".tpl";
            }
        }

        public bool SaveProject(ProjectManagementModel projectModel, out string error)
        {
            error=string.Empty;
            try
            {
                // The version is stamped before serialization, so the saved file records the
                // running product version.
                projectModel.Version = _projectVersionManage.GetCurrentVersion();
                _logger?.Log(LogType.Info, $"update project version [{projectModel.Version}]");

                // Any earlier content of the auto-save folder is removed, so the folder holds only
                // this save's output.
                CreateAutoSaveDirectory(projectModel);

                if (!SerializeProject(projectModel, out error))
                {
                    return false;
                }

                _logger?.Log(LogType.Info, $"ZipProject to [{projectModel.AutoSaveDirectory}]");

                // This is the same path SerializeProject wrote to.
                string saveZipFile= Path.Combine(projectModel.AutoSaveDirectory , projectModel.AutoSaveName);
                if (!_projectPersist.ZipProject(saveZipFile, projectModel, out error))
                {
                    return false;
                }

                
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CreateAutoSaveDirectory(ProjectManagementModel projectModel)
        {
            if (Directory.Exists(projectModel.AutoSaveDirectory))
            {
                Directory.Delete(projectModel.AutoSaveDirectory, true);
            }
            Directory.CreateDirectory(projectModel.AutoSaveDirectory);

            _logger?.Log(LogType.Info, $"create project AutoSave directory [{projectModel.AutoSaveDirectory}]");
        }

        

        private bool SerializeProject(ProjectManagementModel projectModel, out string error)
        {
            error = string.Empty;
            // If the factory yields no serializer, it returns false with an error and writes
            // nothing.
            ISerializer serializer = SerializerFactory.GetSerilizer(SerializerProviderType.BinaryFormatterSerializer, _logger);
            if (serializer == null)
            {
                error = "Init BinaryFormatter fail.";
                return false;
            }

            string autoSavePath = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
            _logger?.Log(LogType.Info, $"Serialize Project to [{autoSavePath}]");
            if (string.IsNullOrEmpty(autoSavePath))
            {
                error = "CsharpProjectSavePath is null.";
                return false;
            }
            serializer.Serialize(projectModel, autoSavePath);
            
            return true;
        }

        /// <summary>
        /// Adds one empty OperationLog so that code reading the first log, such as
        /// MaterialNotFoundMark, finds one. The project starts unsaved with an empty
        /// ProfessionalTrack and its auto-save path already derived.
        /// </summary>
        public ProjectManagementModel CreateProject(AspectRatioModel ratioModel, string projectType="ProfessionalTrack Mode")
        {
            var projectModel = new ProjectManagementModel(ratioModel);
            projectModel.Name = "Untitled";
            projectModel.Type = projectType;
            projectModel._OperationLogs.Add(new OperationLog());
            projectModel.Saved = false;
            projectModel.ProfessionalTrack =
                new Models.Model.ProjectManagementModel.ProfessionalTrack.ProfessionalTrackModel();
            CreateAutoSavePath(projectModel);


            return projectModel;
        }

        public void DeleteMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials)
        {
            _projectMaterialManager.DeleteMaterial(projectModel, materials);
        }
    }




    /// <summary>
    /// Holds the running application's ProductVersion parsed as a Version. Parsing throws if that
    /// string, or a stored one, is not in dotted numeric form.
    /// </summary>
    class ProjectVersionManage
    {
        private Version _currentVersion;

        public ProjectVersionManage()
        {
            _currentVersion = new Version(FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location).ProductVersion);
        }

        public string GetCurrentVersion()
        {
            return _currentVersion.ToString();
        }

        /// <summary>
        /// True only when the stored version is strictly older: "1.2.0" against a running "1.3.0"
        /// gives true, and an equal or newer version gives false.
        /// </summary>
        public bool CheckNeedUpdateVersion(string versionStr)
        {
            var projectVersion = new Version(versionStr);
            return (projectVersion < _currentVersion);
        }
    }
}
