/*
 * Wraps the project manager's current project to save, auto-save, save-as, create and close it for
 * the professional track view. The manager, user-operation log, IPC container and analytics
 * service are resolved from the application's service container in the constructor, and the logger
 * is resolved when the field is initialized. Every save path copies the caller's material list
 * onto the project before persisting it. Manual save and save-as also record a behavior event and
 * log the path, result and reason. Project info combines project fields with the track's maximum
 * time, read through a short-lived TrackLogic.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Project;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Project;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    /// <summary>
    /// 项目文件控制
    /// </summary>
    public class ProjectFileController : IDisposable
    {
        /// <summary>
        /// Callback raised after a command changes state; only CreateProject invokes it, with an
        /// UpdateClipContent event.
        /// </summary>
        private Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, Task> _afterExecCmd;
        /// <summary>
        /// Port checked by ExistMainServer when asking the IPC container for the main server.
        /// </summary>
        private EPort _ePort = EPort.SelneTroMain;

        private ILog _logger =
            Application.Current.GetService<ILog>();

        private IProjectManager _projectManager;
        private IUserOperateData _userOperate;
        private IPCContainer _ipcContainer;
        private IGAService _gAService;

        public ProjectFileController(
             Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            _projectManager = Application.Current.GetService<IProjectManager>();
            _userOperate = Application.Current.GetService<IUserOperateData>();
            _ipcContainer = Application.Current.GetService<IPCContainer>();
            _gAService = Application.Current.GetService<IGAService>();
        }

        public bool IsNewProject()
        {
            // Assumes a current project exists; a project counts as new until it has been saved
            // once.
            return !_projectManager.CurrentProject.Saved;
        }

        /// <summary>
        /// 自动保存工程
        /// </summary>
        public bool AutoSaveProject(List<MaterialModel> materials)
        {
            var project = _projectManager.CurrentProject;
            // Writes only when a project exists and reports changes; in every case the method
            // returns true.
            if (project != null && ProjectChanged())
            {
                project.MaterialModelList = materials;

                // A failed auto-save is logged as a warning with the manager's reason, and the
                // result is still true.
                if (!_projectManager.AutoSaveProject(project, out string reason))
                {
                    _logger?.Log(LogType.Warn,
                        "AutoSaveProject Fail." + reason);
                }
            }

            return true;
        }

        /// <summary>
        /// 工程是否发生了改变
        /// </summary>
        public bool ProjectChanged()
        {
            // A missing manager or project yields false, so nothing is treated as changed.
            return _projectManager?.CurrentProject?.Changed ?? false;
        }

        /// <summary>
        /// 获取工程信息
        /// </summary>
        public ProjectInfoEntity GetProjectInfo()
        {
            var projInfoEntity = new ProjectInfoEntity();

            var project = _projectManager.CurrentProject;
            if (project != null)
            {
                // Width 1920 and height 1080 give "1920x1080".
                projInfoEntity.Resolution =
                    $@"{project.AspectRatio.ResolutionWidth}x{project.AspectRatio.ResolutionHeight}";
                projInfoEntity.ProjectName = project.Name;
                // Saved projects report their save path; unsaved ones report the auto-save file
                // built from the auto-save directory and name.
                projInfoEntity.ProjectLocation = project.Saved
                    ? project.SavePath
                    : Path.Combine(project.AutoSaveDirectory, project.AutoSaveName);

                using (var trackLogic = new TrackLogic())
                {
                    var maxTime = trackLogic.GetMaxTime();
                    // A nonzero maximum time gets one added before formatting, so 99 is formatted
                    // as 100, while 0 stays 0.
                    projInfoEntity.Duration = FrameUtil.ConvertToFrameString(maxTime == 0 ? maxTime : maxTime + 1);
                }
            }

            return projInfoEntity;
        }

        public ContentBase GetClipContent(string id)
        {
            using (var trackLogic = new TrackLogic())
            {
                // Returns the first content found for the id, or null when none is found.
                return trackLogic.GetClipContentList(new[] { id }).FirstOrDefault();
            }
        }


        private bool ExistMainServer()
        {
            return _ipcContainer.ExistServer(_ePort);
        }

        /// <summary>
        /// 保存工程
        /// </summary>
        public bool SaveProject(string savePath, List<MaterialModel> materials)
        {
            var project = _projectManager.CurrentProject;


            // An unchanged project returns true without writing anything.
            if (ProjectChanged())
            {
                // An empty argument falls back to the project's stored path; if that is also
                // empty, the method returns false.
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = project.SavePath;
                }

                // 如果保存路径为空
                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }

                // The given list replaces the project's materials before the manager persists it.
                project.MaterialModelList = materials;
                //GAlog
                _gAService?.RecordBehavior(new SaveprojectModel());
                //保存工程
                var saveProjectSuccess = _projectManager.SaveProject(savePath, project, out string reason);
                // Records the path, success flag and the manager's reason as a user operation,
                // whatever the outcome.
                _userOperate.GeneralOperate("SaveProject",
                    $"SaveProject:{savePath},result:{saveProjectSuccess},msg:{reason}");
                return saveProjectSuccess;
            }

            return true;
        }

        /// <summary>
        /// 工程另存为
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool SaveAsProject(string savePath, List<MaterialModel> materials)
        {
            var project = _projectManager.CurrentProject;

            // Unlike SaveProject, save-as does not check ProjectChanged and always writes once a
            // path is given.
            if (string.IsNullOrEmpty(savePath))
            {
                _logger?.Log(LogType.Error,
                    "SaveAsProject fail.savePath IsNullOrEmpty.");
                return false;
            }

            project.MaterialModelList = materials;

            //GAlog
            _gAService?.RecordBehavior(new SaveprojectModel());
            //保存工程
            var saveProjectSuccess = _projectManager.SaveAsProject(savePath, project, out string reason);
            _userOperate.GeneralOperate("SaveProject",
                $"SaveProject:{savePath},result:{saveProjectSuccess},msg:{reason}");
            return saveProjectSuccess;
        }

        /// <summary>
        /// 创建工程
        /// </summary>
        public bool CreateProject(AspectRatioModel ratioModel)
        {
            // The previous id is captured before switching, so that project can be removed
            // afterwards.
            var lastProjId = _projectManager.CurrentProject?.Id;
            var newProject = _projectManager.CreateProject(ratioModel, "ProfessionalTrack Mode");
            if (newProject != null)
            {
                // The new project becomes current and listeners are notified before the old
                // project is removed.
                _projectManager.SetCurrentProject(newProject.Id);
                _afterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
                {
                    EventType = ProfessionalTrackEventType.UpdateClipContent
                });

                //删除原工程
                if (!string.IsNullOrEmpty(lastProjId))
                    _projectManager.RemoveProject(lastProjId);

                return true;
            }

            // A null result from the manager returns false and leaves the current project as it
            // was.
            return false;
        }

        public void DeleteProjectFile()
        {
            // Delegates entirely to the manager's Close; no path is handled here.
            _projectManager.Close();
        }

        /// <summary>
        /// Holds nothing to release; each TrackLogic is disposed in the method that creates it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
