/*
 * Rebuilds a template's project. It makes a fresh project current, runs a restore command for the
 * template's project model, and sends the command's result over IPC. It then runs the command's
 * after-hook and blocks until the IPC reply arrives or one minute passes.
 */
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    class RestoreProjectController
    {
        private readonly Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> _afterTemplateExecCmd;
        /// <summary>
        /// Both services are resolved once, when the controller is created.
        /// </summary>
        private readonly IProjectManager _projectManager = Application.Current.GetService<IProjectManager>();
        private readonly IPCContainer _ipcContainer = Application.Current.GetService<IPCContainer>();

        public RestoreProjectController(Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterTemplateExecCmd)
        {
            _afterTemplateExecCmd = afterTemplateExecCmd;
        }

        public void Restore(TemplateModel templateModel)
        {
            // A fresh project must be current before the restore command runs against the project
            // manager.
            _projectManager.SetCurrentProject(_projectManager.CreateProject(new AspectRatioModel(), "ProfessionalTrack Mode").Id);
            var command = new RestoreProjectCommand(_projectManager, templateModel.ProjectModel, _afterTemplateExecCmd);
            var cp = command.Execute();
            // The event is set only by the reply callback, which is how the wait below knows the
            // other side has finished.
            using (var manualResetEvent = new System.Threading.ManualResetEventSlim(initialState: false))
            {
                _ipcContainer.SendAsync(EPort.Import_ProjectRestore, cp, (msg) =>
                {
                    manualResetEvent.Set();
                });
                // The after-hook runs while the IPC reply may still be pending, not after it.
                command.AfterExecuteCmd();
                // This blocks the calling thread. If the minute runs out, Wait returns false and
                // Restore returns normally without reporting it.
                manualResetEvent.Wait(TimeSpan.FromMinutes(1));
            }
        }
    }
}
