/*
 * Saves, auto-saves, creates and closes the project manager's current project. The constructor
 * resolves the project manager, the user-operation log, the IPC container and the analytics
 * service from the WPF application once. Save and save-as both require the main IPC server. They
 * create or empty the target file, write the passed material list into the project and then hand
 * it to the project manager. Creating a project tells the caller through the delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Project;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    /// <summary>
    /// 工程操作
    /// </summary>
    public class ProjectFileController : IDisposable
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private IProjectManager _projectManager;
        private IUserOperateData _userOperate;
        private IPCContainer _ipcContainer;
        private IGAService _gAService;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="afterExecCmd">事务操作委托</param>
        public ProjectFileController(Action<ProjectOperEntity> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            // Services are resolved once from the running WPF application; later methods use them
            // without null checks, except _gAService, which is called through ?..
            _projectManager = System.Windows.Application.Current.GetService<IProjectManager>();
            _userOperate = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<IUserOperateData>(System.Windows.Application.Current);
            _ipcContainer = System.Windows.Application.Current.GetService<IPCContainer>();
            _gAService = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<IGAService>(System.Windows.Application.Current);
        }

        /// <summary>
        /// 工程是否尚未保存过
        /// </summary>
        /// <returns>true:未保存 false:已保存</returns>
        public bool IsNewProject()
        {
            // CurrentProject is dereferenced directly, so calling this with no open project throws
            // NullReferenceException.
            return !_projectManager.CurrentProject.Saved;
        }

        /// <summary>
        /// 获取工程最大时间
        /// </summary>
        /// <returns></returns>
        public int GetProjectTotalTime()
        {
            // A new TrackLogic is created for each call and disposed by the using block once the
            // maximum time is read.
            using (TrackLogic trackLogic = new TrackLogic())
            {
                return trackLogic.GetMaxTime();
            }
        }

        /// <summary>
        /// 自动保存
        /// </summary>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool AutoSaveProject(List<MaterialModel> materials)
        {
            // Unlike SaveProject, this checks neither the IPC server nor the Changed flag, ignores
            // the save result and returns true even when there is no current project.
            var curProject = _projectManager.CurrentProject;
            if (curProject != null)
            {
                curProject.MaterialModelList = materials;
                _projectManager.SaveProject(curProject.SavePath, curProject, out string msg);
            }
            return true;
        }

        //工程是否被修改
        public bool ProjectChanged()
        {
            return _projectManager.CurrentProject.Changed;
        }

        /// <summary>
        /// 设置工程的修改标志为TRUE
        /// </summary>
        public void SetProjectChanged()
        {
            _projectManager.CurrentProject.Changed = true;
        }

        /// <summary>
        /// IPC主服务是否存在
        /// </summary>
        /// <returns></returns>
        private bool ExistMainServer()
        {
            return _ipcContainer.ExistServer(EPort.MainPort);
        }

        /// <summary>
        /// 保存工程
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool SaveProject(string savePath, List<MaterialModel> materials)
        {
            // Without the main IPC server the method returns false before touching the project or
            // the file system.
            if (!ExistMainServer())
            {
                return false;
            }

            var curProject = _projectManager.CurrentProject;
            // An unchanged project is reported as saved (true) without writing anything.
            if (curProject.Changed)
            {
                // An empty argument falls back to the project's stored path; if that is also
                // empty, nothing is written and false is returned.
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = curProject.SavePath;
                }
                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }
                //创建（或清空）工程文件
                File.Create(savePath).Close();
                curProject.MaterialModelList = materials;//素材状态数据更新到工程中
                // Storing the path lets a later save called with an empty path reuse it.
                curProject.SavePath = savePath;

                _gAService?.RecordBehavior(new SaveprojectModel());

                string msg;
                var result = _projectManager.SaveProject(savePath, curProject, out msg);
                // The log entry records the path and the boolean result; _userOperate is not
                // null-checked here.
                _userOperate.GeneralOperate("SaveProject", "SaveProject:" + savePath + ",result:" + result.ToString(), false);//用户操作记录以及日志
                return result;
            }
            return true;
        }

        /// <summary>
        /// 保存到另外的工程
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool SaveAsProject(string savePath, List<MaterialModel> materials)
        {
            if (!ExistMainServer())
            {
                return false;
            }

            var curProject = _projectManager.CurrentProject;
            // Forcing Changed to true makes the save block below run even for an unmodified
            // project, which is what sets save-as apart from SaveProject.
            curProject.Changed = true;
            if (curProject.Changed)
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = curProject.SavePath;
                }
                if (string.IsNullOrEmpty(savePath))
                {
                    return false;
                }
                //创建（或清空）工程文件
                File.Create(savePath).Close();
                curProject.MaterialModelList = materials;//素材状态数据更新到工程中
                curProject.SavePath = savePath;


                _gAService?.RecordBehavior(new SaveprojectModel());
                string msg;
                var result = _projectManager.SaveProject(savePath, curProject, out msg);
                _userOperate.GeneralOperate("SaveProject", "SaveProject:" + savePath + ",result:" + result.ToString(), false);//用户操作记录以及日志
                return result;
            }
            return true;
        }

        /// <summary>
        /// 创建工程
        /// </summary>
        /// <param name="ratioModel"></param>
        /// <returns></returns>
        public bool CreateProject(AspectRatioModel ratioModel)
        {
            // The new project is seeded with one empty OperationLog entry and marked Changed so
            // the first SaveProject writes it even before any edit.
            var newProject = _projectManager.CreateProject(ratioModel, "Full-Feature Mode");
            newProject._OperationLogs.Add(new OperationLog());//插入初始化项
            newProject.Changed = true;
            // The caller is told through the delegate that the current project has changed.
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.ProjectChanged });
            return true;
        }

        /// <summary>
        /// 删除工程资源
        /// </summary>
        public void DeleteProjectFile()
        {
            //关闭工程
            _projectManager.Close();
        }

        /// <summary>
        /// Holds no resources of its own, so disposing releases nothing.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
