/*
 * Keeps a cache of recent-project entries, each a subdirectory of
 * PathUtils.RecentProjectsCachePath holding a JSON .projconfig file. AutoSave writes an {Id}_auto
 * entry that points at the auto-save file. Save writes that entry too, then moves the whole
 * auto-save directory into an {Id} entry whose config points at the user's save path. GetTopN
 * reads the newest configs back and deletes directories whose config fails to load or is no longer
 * usable. AutoSave and Save take one static lock, and construction first removes subdirectories
 * that hold no config.
 */
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SelneTro.Common;
using SelneTro.Common.Factory;
using SelneTro.DependencyInjection;


namespace SelneTro.StorageService.Services.RecentProject
{
    internal class RecentProjectManager
    {
        private ILog _logger;
        private Common.Base.ISerializer _serilizer;

        /// <summary>
        /// Application.Current must supply the logger, and every new instance also sweeps away
        /// cache subdirectories that hold no config.
        /// </summary>
        public RecentProjectManager()
        {
            _logger = Application.Current.GetService<ILog>();
            _serilizer = SerializerFactory.GetSerilizer(Common.Model.SerializerProviderType.JSON, _logger);
            DeleteEmptyRecentProject();
        }

        /// <summary>
        /// 清除空文件
        /// </summary>
        private void DeleteEmptyRecentProject()
        {
            string recentProjectDir = PathUtils.RecentProjectsCachePath;
            if (!Directory.Exists(recentProjectDir))
            {
                return;
            }
            // One try covers the whole loop, so a failure on any directory is logged and ends the
            // sweep for the directories after it.
            try
            {
                //获取父目录所有子目录
                var directories = Directory.EnumerateDirectories(recentProjectDir);
                foreach (var directory in directories)
                {
                    // A subdirectory counts as empty when no .projconfig exists anywhere beneath
                    // it, nested folders included; any other files in it are deleted with it.
                    if (Directory.GetFiles(directory, $"*.projconfig", SearchOption.AllDirectories).Length == 0)
                    {
                        FileSystem.DelDirectorys(directory);
                    }
                }
            }
            catch (Exception err)
            {
                _logger?.Log(LogType.FATAL, $"deleteEmptyRecentProject file error:{err.Message}", err);
            }
        }

        /// <summary>
        /// 获取前N个项目
        /// </summary>
        public List<RecentProjectModel> GetTopN(int topN)
        {
            var result = new List<RecentProjectModel>();
            var configFiles = SearchRecentProject();
            var fileInfos = new List<FileInfo>(configFiles.Length);
            foreach (var config in configFiles)
            {
                var info = FileSystem.GetFileInfo(config);
                if (info != null)
                {
                    fileInfos.Add(info);
                }
            }
            // Take runs before the filters below, so fewer than topN entries can come back: topN 5
            // with two templates among the five newest yields at most 3. A topN of zero or less
            // gives an empty list.
            var files = fileInfos.OrderByDescending(n => n.LastWriteTimeUtc).Take(topN);
            var serilizer = SerializerFactory.GetSerilizer(Common.Model.SerializerProviderType.JSON, _logger);
            if (serilizer == null)
            {
                throw new NullReferenceException("serilizer");
            }
            foreach (var fileInfo in files)
            {
                var recent = serilizer.DeSerialize<RecentProjectModel>(fileInfo.FullName);
                if (recent == null)
                {
                    _logger?.Log(LogType.FATAL, $"Deserialization failed,File:{fileInfo.FullName}");
                    // A config that fails to load takes its whole entry directory with it, so it
                    // is not tried again on the next call.
                    DeleteProjectDirectory(fileInfo.FullName);
                    continue;
                }
                // Movie Template entries are left out of the result, but unlike unusable entries
                // their directories remain.
                if (recent.Type == "Movie Template")
                {
                    continue;
                }
                recent.VerifyCanUse();
                recent.InitProjectTime();
                _logger?.Log(LogType.ERROR, $"read rectent project name[{recent.Name}] project file[{recent.SavePath}] can use[{recent.CanUse}]");
                if (recent.CanUse)
                {
                    // Configs are visited newest first, so among entries sharing a SavePath the
                    // newest is kept; older duplicates are dropped from the result but not
                    // deleted.
                    if (!result.Exists(t=> t.SavePath == recent.SavePath))
                    {
                        result.Add(recent);
                    }
                }
                else
                {
                    DeleteProjectDirectory(fileInfo.FullName);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the directory that contains the config, recursively; exceptions are not caught
        /// here and reach GetTopN's caller.
        /// </summary>
        private void DeleteProjectDirectory(string fullName)
        {
            Directory.Delete(Path.GetDirectoryName(fullName), true);
        }

        /// <summary>
        /// 查询最近项目配置
        /// </summary>
        private string[] SearchRecentProject()
        {
            var recentProjectDir = PathUtils.RecentProjectsCachePath;
            if(Directory.Exists(recentProjectDir))
            {
                return Directory.GetFiles(recentProjectDir, $"*.projconfig", SearchOption.AllDirectories);
            }
            return new string[0];
        }

        /// <summary>
        /// 保存入缓存
        /// </summary>
        private void SaveRecentProject(ProjectManagementModel projectModel)
        {
            // The _auto suffix separates this entry from the {Id} entry written by Save, so one
            // project can have both.
            var recentProject = Path.Combine(PathUtils.RecentProjectsCachePath, $"{projectModel.Id}_auto");
            if (!Directory.Exists(recentProject))
            {
                Directory.CreateDirectory(recentProject);
            }
            // Old configs are cleared first so the entry keeps a single config even after the
            // project is renamed.
            DeleteRecentConfigFile(recentProject);
            var projectConfigFile = $"{projectModel.Name}.projconfig";
            var recentProjectConfig = Path.Combine(recentProject, projectConfigFile);
            var projectPath = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
            var fileInfo = FileSystem.GetFileInfo(projectPath);
            // Runs before the model is built so DisplayImg already names the thumbnail copied into
            // this entry.
            GenerateDisplayImg(projectModel, recentProject);
            var recent = new RecentProjectModel()
            {
                CreateTime = projectModel.CreationTime,
                DisplayImg = projectModel.DisplayImg,
                SavePath = projectPath,
                Name = $"{projectModel.Name}-{DateTime.Now.ToString("yyyy-MM-dd HH mm ss")}",
                Version = projectModel.Version,
                LastEditTime = fileInfo.LastWriteTime,
                Size = fileInfo.Length,
                Type = projectModel.Type,
                IsAutoSave = true
            };
            _serilizer.Serialize(recent, recentProjectConfig);
        }

        /// <summary>
        /// 自动保存
        /// </summary>
        public bool AutoSave(ProjectManagementModel projectModel)
        {
            // The unlocked check avoids taking the lock for unchanged projects; Changed is checked
            // again once the lock is held.
            if (projectModel.Changed)
            {
                lock (_lockObject)
                {
                    var projectPath = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
                    if (!projectModel.Changed || !File.Exists(projectPath))
                    {
                        return false;
                    }
                    SaveRecentProject(projectModel);
                }
            }
            // True both after writing the entry and when nothing changed; false only when, under
            // the lock, Changed is false or the auto-save file is missing.
            return true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save(ProjectManagementModel projectModel)
        {

            var recentProject = Path.Combine(PathUtils.RecentProjectsCachePath, projectModel.Id);
            lock (_lockObject)
            {
                var autoSavePath = Path.Combine(projectModel.AutoSaveDirectory, projectModel.AutoSaveName);
                if (!File.Exists(autoSavePath))
                {
                    return;
                }
                // The auto-save entry is written while the auto-save file is still at its original
                // path.
                SaveRecentProject(projectModel);
                if (Directory.Exists(recentProject))
                {
                    // Directory.Move fails when the destination exists, so an earlier saved entry
                    // for this Id is removed first.
                    Directory.Delete(recentProject, true);
                }
                var path = projectModel.AutoSaveDirectory;
                if (!Directory.Exists(path))
                {
                    return;
                }


                // The whole auto-save directory becomes the saved entry; afterwards it no longer
                // exists at its old path.
                Directory.Move(path, recentProject);
            }
            if (!string.IsNullOrEmpty(projectModel.DisplayImg))
            {
                // DisplayImg is rebased onto the moved directory by file name, e.g. ...\thumb.jpg
                // becomes {recentProject}\thumb.jpg.
                var displayImg = Path.Combine(recentProject, Path.GetFileName(projectModel.DisplayImg));
                projectModel.DisplayImg = displayImg;
            }
            // The config is named after the save file: a SavePath ending in Demo.ext gives
            // Demo.projconfig.
            var projectConfigFile = $"{Path.GetFileNameWithoutExtension (projectModel.SavePath)}.projconfig";
            var recentProjectConfig = Path.Combine(recentProject, projectConfigFile);
            // Removes configs carried over by the move so only the one written below remains.
            DeleteRecentConfigFile(recentProject);
            var fileInfo = FileSystem.GetFileInfo (Path.Combine(recentProject, projectModel.AutoSaveName));
            var recent = new RecentProjectModel()
            {
                CreateTime = projectModel.CreationTime,
                DisplayImg = projectModel.DisplayImg,
                SavePath = projectModel.SavePath,
                Name = projectModel.Name,
                Version = projectModel.Version,
                LastEditTime = fileInfo.LastWriteTime,
                Size = fileInfo.Length,
                Type = projectModel.Type,
                IsAutoSave = false
            };
            _serilizer.Serialize(recent, recentProjectConfig);
        }

        /// <summary>
        /// Deletes every .projconfig beneath the directory; any failure, a missing directory
        /// included, is logged and not rethrown.
        /// </summary>
        private void DeleteRecentConfigFile(string recentProject)
        {
            try
            {
                var configFiles = Directory.GetFiles(recentProject, $"*.projconfig", SearchOption.AllDirectories);
                foreach (var configFile in configFiles)
                {
                    File.Delete(configFile);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.FATAL, $"DeleteRecentConfigFile Fail.",ex);
            }
        }

        /// <summary>
        /// Removes the saved {Id} entry and leaves any {Id}_auto entry in place; failures are
        /// logged.
        /// </summary>
        public void DeleteLastProjectById(string projectId)
        {
            try
            {
                var recentProject = Path.Combine(PathUtils.RecentProjectsCachePath, projectId);
                if (!Directory.Exists(recentProject))
                {
                    return;
                }
                Directory.Delete(recentProject, true);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.FATAL, $"DeleteLastProjectById Fail.", ex);
            }
        }

        /// <summary>
        /// Removes only the {Id}_auto entry; a null model does nothing and failures are logged.
        /// </summary>
        public void Delete(ProjectManagementModel projectModel)
        {
            if (projectModel == null)
            {
                return;
            }
            try
            {
                var recentProject = Path.Combine(PathUtils.RecentProjectsCachePath, $"{projectModel.Id}_auto");
                if (Directory.Exists(recentProject))
                {
                    FileSystem.DelDirectorys(recentProject);
                }
            }
            catch (Exception err)
            {
                _logger?.Log(LogType.FATAL, $"Delete file error:{err.Message}", err);
            }
        }
        /// <summary>
        /// Uses the first segment of the first Level-1 track for ProfessionalTrack Mode projects,
        /// and otherwise the first video of the first operation log. When there is no such
        /// material, or its thumbnail file is absent, DisplayImg stays unchanged.
        /// </summary>
        private void GenerateDisplayImg(ProjectManagementModel projectModel, string recentProject)
        {
            MaterialModel material = null;
            if (projectModel.Type == "ProfessionalTrack Mode")
            {
                material = projectModel?.ProfessionalTrack?.Tracks?.FirstOrDefault(t=> t.Level == 1)?.Segments?.FirstOrDefault()?.Content.RawModel;
            }
            else
            {
                material = projectModel?._OperationLogs?.FirstOrDefault()?._videos?.FirstOrDefault()?.RawModel;
            }
            if (material != null)
            {
                var sourceFile = material.ThumImagePath;
                if (File.Exists(sourceFile))
                {
                    string fileName = Path.GetFileName(sourceFile);
                    string targetFile = Path.Combine(recentProject, fileName);
                    try
                    {
                        File.Copy(sourceFile, targetFile, true);
                    }
                    catch (Exception ex)
                    {
                        _logger?.Log(LogType.ERROR, $"copy diaplay image[{sourceFile}] to [{targetFile}] fail", ex);
                    }

                    // Set to the target path whether or not the copy above succeeded; an existing
                    // file of that name was overwritten.
                    projectModel.DisplayImg = targetFile;
                }
            }
        }

        /// <summary>
        /// Static, so all instances share one lock for AutoSave and Save.
        /// </summary>
        private static object _lockObject = new object();
    }
}
