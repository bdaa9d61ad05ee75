/*
 * Copies the HTML file of each Text segment that has a material, across ProjectModel.Tracks, into
 * the save folder under its own file name. It returns false at the first source file that does not
 * exist.
 */
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System.IO;
using System.Linq;

namespace SelneTro.TemplateService.Convert.ModelToFile
{
    class CopyHtmlResource : CopyResource
    {
        public CopyHtmlResource(string saveDir, TemplateModel template, ILog logger) : base(saveDir, template, logger)
        {

        }

        public override bool Copy()
        {
            foreach (var track in _template.ProjectModel.Tracks)
            {
                foreach (var htmlSegment in track.Segments.Where(t => t.Content.RawModel != null && t.Type == MaterialType.Text).Select(s => s.Content as AddClipContent))
                {
                    var sourceFile = htmlSegment.Resource;
                    // Only the file name is kept, so two sources with the same name in different
                    // folders land on one target.
                    var templateFile = Path.Combine(_saveDir, Path.GetFileName(sourceFile));
                    if (!File.Exists(sourceFile))
                    {
                        _logger?.Log(LogType.Error, $"CopyHtmlResource Fail. Can not find SourceFileAddress[{sourceFile}]");
                        return false;
                    }
                    // Overwrite is on, so an existing target is replaced rather than throwing. I/O
                    // exceptions from the copy are not caught here.
                    File.Copy(sourceFile, templateFile, true);
                }
            }
            return true;
        }
    }
}
