/*
 * Coordinates template mode. On entry it puts the current project aside, and on exit it makes that
 * project current again and removes whatever project is current then. It saves the current
 * project's track data as a template, and it opens a template by restoring its project and then
 * loading its materials. Material category queries are passed on to the material controller. It
 * hands out replace and trim commands without running them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.TemplateService.ITF;
using SelneTro.Translation;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    public class TemplateController
    {
        private RestoreProjectController _restoreProjectController;
        private Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> _templateEvent;
        private ProjectManagementModel _professionalTrackModel;
        private TemplateMaterialController _templateMaterialController;
        /// <summary>
        /// All three services are resolved from the application's container once, when the
        /// controller is created.
        /// </summary>
        private readonly ILog _logger = Application.Current.GetService<ILog>();
        private readonly ITemplateService _templateService = Application.Current.GetService<ITemplateService>();
        private readonly IProjectManager _project = Application.Current.GetService<IProjectManager>();
        /// <summary>
        /// The main window's project, put aside while template mode lasts.
        /// </summary>
        private string _mainProjectId;

        public TemplateController(Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> templateEvent)
        {
            _templateEvent = templateEvent;
            // Both sub-controllers share the same event callback as the commands this class
            // creates.
            _restoreProjectController = new RestoreProjectController(_templateEvent);
            _templateMaterialController = new TemplateMaterialController(_templateEvent);
        }

        /// <summary>
        /// Template mode works on a project of its own: the main window's project is put aside and
        /// none is current until the template's project is opened, so creating that one leaves the
        /// main project's auto-save alone.
        /// </summary>
        public void EnterTemplateModel()
        {
            // If no project is current, null is stored and exit leaves no project current.
            _mainProjectId = _project.CurrentProject?.Id;
            _project.SetCurrentProject(null);
        }

        /// <summary>
        /// The main window's project is current again, as it was, and the template's is removed.
        /// </summary>
        public void ExitTemplateModel()
        {
            // The project removed is whatever is current at exit, normally the one Restore made
            // current. If this runs without a prior enter, the stored ID is null and no project is
            // current afterwards.
            var templateProjectId = _project.CurrentProject?.Id;
            _project.SetCurrentProject(_mainProjectId);
            if (templateProjectId != null)
            {
                _project.RemoveProject(templateProjectId);
            }
        }

        public bool SaveAsTemplate(string savePath)
        {
            // With no current project, the template is saved with a null project model. The result
            // is whatever the service reports.
            return _templateService.SaveTemplate(savePath, new TemplateModel { ProjectModel = _project.CurrentProject?.ProfessionalTrack });
        }

        public bool OpenTemplate(string templateFile)
        {
            // A null result means the file could not be opened, and false is returned before any
            // project is created.
            var templateModel = _templateService.OpenTemplate(templateFile);
            if (templateModel is null)
            {
                return false;
            }

            // Restore creates and makes current the template's project and may block for up to a
            // minute. Only after that are the materials set from the same model.
            _restoreProjectController.Restore(templateModel);
            _templateMaterialController.SetMaterial(templateModel);
            return true;
        }

        public void LoadTemplateMaterialCategory(MaterialCategoryType categoryType)
        {
            _templateMaterialController.LoadCategory(categoryType);
        }

        public void LoadTemplateMaterialCategoryItems(MaterialCategoryType categoryType,
            string categoryName)
        {
            _templateMaterialController.LoadCategoryItems(categoryType, categoryName);
        }

        public List<AddClipContent> LoadTemplateMediaTextSegments()
        {
            return _templateMaterialController.LoadTemplateMediaTextSegments();
        }

        public IExecuteCommand ReplaceTemplateMedia(string clipId, MaterialModel material, int trimLeft, int trimRight)
        {
            // The command is returned without running, but its constructor already looks up the
            // clip, so clipId must exist now.
            return  new ReplaceTemplateMediaCommand(clipId, material, trimLeft, trimRight, _templateEvent);
        }

        public IExecuteCommand TrimTemplateMedia(string clipId, string trackId, int inVal, int duration)
        {
            // Returned without running, so the caller decides when to execute it.
            return new TrimTemplateMediaCommand(clipId, trackId, inVal, duration, _templateEvent);
        }
    }
}
