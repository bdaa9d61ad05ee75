/*
 * Opens and restores projects for the professional track, using services resolved from the
 * application container. OpenProject loads a project file and removes the previously current
 * project if a different one was opened. It then marks missing materials, notifies about them,
 * deletes those still missing and flags the project as changed. RestoreProject resets the current
 * project's track and rebuilds it through a RestoreProjectCommand. That command's model is sent to
 * the CPP port, and the call blocks up to one minute for the reply before refreshing the preview
 * at time 0.
 */
using SelneTro.DependencyInjection;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.OperationFlow;
using SelneTro.Communication.ITF;
using SelneTro.GAService.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using SelneTro.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    public class RestoreProjectController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _afterExecCmd;
        private readonly IGAService _gAService;
        private readonly IPCContainer _ipcContainer;
        private readonly ILog _logger;
        private readonly IProjectManager _projectManager;

        /// <summary>
        /// Services come from Application.Current here, so an instance can only be built once those
        /// services are registered.
        /// </summary>
        public RestoreProjectController(Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            _afterExecCmd = afterExecCmd;
            _projectManager = Application.Current.GetService<IProjectManager>();
            _ipcContainer = Application.Current.GetService<IPCContainer>();
            _gAService = Application.Current.GetService<IGAService>();
            _logger = Application.Current.GetService<ILog>();
        }

        public async Task<ProjectManagementModel> OpenProject(string projectPath, bool isAutoSave)
        {
          
            // Captured before OpenProject so the previous project's ID can be compared with the
            // newly opened one.
            var lastProjectId = _projectManager.CurrentProject?.Id;
            // On failure the error is logged and null is returned, so callers must check for null.
            if (!_projectManager.OpenProject(projectPath, out ProjectManagementModel projectModel, out var msg))
            {
                _logger?.Log(LogType.Error, $"Open Project[{projectPath}] error." + msg);
                return null;
            }
            // The previous project is removed only if one existed and its ID differs; reopening
            // the same project keeps it.
            if (!string.IsNullOrEmpty(lastProjectId))
            {
                if (lastProjectId != projectModel?.Id)
                {
                    _projectManager.RemoveProject(lastProjectId);
                }
            }

            // 打开云端工程时检查下载好的素材文件是否存在，如果文件不存在，将素材状态设置为找不到
            List<Models.MaterialModel> materialsNotExisted = _projectManager.MarkNotFound(projectModel?.Id);
            // Notification is awaited before the missing list is rebuilt, and only the rebuilt
            // list is deleted.
            await new NotifyNotFoundMaterialsController(projectModel, materialsNotExisted, _afterExecCmd).Notify();

            materialsNotExisted = _projectManager.MarkNotFound(projectModel?.Id);
            _projectManager.DeleteMaterial(projectModel, materialsNotExisted);

            _projectManager.SetProjectChanged(projectModel.Id, isAutoSave);
            return projectModel;
        }

        public void RestoreProject(ProjectManagementModel projectModel)
        {
            // The saved track is read before the current project's track is replaced. If
            // projectModel is the current project, this order keeps the saved data.
            var storyBoardFile = projectModel.ProfessionalTrack;
            // Starting from an empty model makes the command rebuild the track instead of adding
            // to existing content.
            _projectManager.CurrentProject.ProfessionalTrack = new ProfessionalTrackModel();
            RestoreStoryTimeline(storyBoardFile);
        }

        public void SetCurrentProject(string projectId)
        {
            _projectManager.SetCurrentProject(projectId);
        }

        private void RestoreStoryTimeline(ProfessionalTrackModel projectFile)
        {
            RestoreProjectCommand cmd = new RestoreProjectCommand(_projectManager, projectFile, _afterExecCmd);
            var cmdModel = cmd.Execute();
            using (var mre = new ManualResetEventSlim(false))
            {
                // The reply callback releases the wait below, while AfterExecuteCmd runs on this
                // thread as the send is pending.
                _ipcContainer.SendAsync(Communication.EPort.CPP, cmdModel, (msg) =>
                {
                    mre.Set();
                });
                cmd.AfterExecuteCmd();

                // This blocks the calling thread for at most one minute. The timeout result is
                // ignored, so the preview refresh runs whether or not a reply arrived.
                mre.Wait(TimeSpan.FromMinutes(1));

                PreviewEditController.UpdatePreviewEdit(0, _afterExecCmd);
            }
        }
    }
}
