/*
 * Base for restorers that rewrite a loaded template's resource references, keeping the template
 * folder, the model and a logger for subclasses to use.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    class RestoreResource : LocalOnlinePathBase
    {
        protected string _templatePath;
        protected TemplateModel _templateModel;
        protected ILog _logger;
        public RestoreResource(string templatePath, TemplateModel templateModel, ILog logger)
        {
            _templateModel = templateModel;
            _logger = logger;
            _templatePath = templatePath;
        }
        /// <summary>
        /// Returns true without touching the model, so a subclass that does not override it counts
        /// as a success.
        /// </summary>
        public virtual bool Restore()
        {
            return true;
        }
    }
}
