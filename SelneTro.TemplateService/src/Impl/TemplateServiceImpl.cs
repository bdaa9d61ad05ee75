/*
 * Public entry point for templates. OpenTemplate converts a packed file to a model, giving null on
 * failure. SaveTemplate packs a model into a file, giving false on failure. Each call uses a fresh
 * converter inside a using block, so Dispose runs even when conversion throws.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.TemplateService.Convert.FileToModel;
using SelneTro.TemplateService.Convert.ModelToFile;
using SelneTro.TemplateService.ITF;
using SelneTro.TemplateService.JsonExt;
using Newtonsoft.Json;
using System;
using System.Text;

namespace SelneTro.TemplateService.Impl
{
    public class TemplateServiceImpl : ITemplateService
    {
        private ILog _logger;

        public TemplateServiceImpl(ILog logger)
        {
            _logger = logger;
        }

        public TemplateModel OpenTemplate(string projectFile)
        {
            using (FileToTemplateModel convert = new FileToTemplateModel(projectFile, _logger))
            {
                return convert.Convert();
            }
        }

        public bool SaveTemplate(string projectFile, TemplateModel template)
        {
            using (TemplateModelToFile convert = new TemplateModelToFile(projectFile, template, _logger))
            {
                return convert.Save();
            }
        }
    }
}
