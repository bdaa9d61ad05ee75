/*
 * Base for the save-time copy steps. It holds the destination folder, template and logger, and
 * creates the folder in the constructor so subclasses can copy straight into it. The default Copy
 * does nothing and reports success. TemplateModelToFile calls Copy on each step in turn.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.IO;

namespace SelneTro.TemplateService.Convert.ModelToFile
{
    class CopyResource : IDisposable
    {
        protected ILog _logger;
        protected string _saveDir;
        protected TemplateModel _template;
        public CopyResource(string saveDir, TemplateModel template, ILog logger)
        {
            _logger = logger;
            _saveDir = saveDir;
            _template = template;
            InitDir();
        }

        private void InitDir()
        {
            if (!Directory.Exists(_saveDir))
            {
                Directory.CreateDirectory(_saveDir);
            }
        }

        public virtual bool Copy()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
