/*
 * Restores text segments of a template by remapping each text clip's material model and resource
 * paths, then copying the bundled HTML files into the shared temp cache. Restore walks every track
 * in order and stops at the first text segment whose content is null or not an AddClipContent.
 */
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Common.Utls;
using System;
using System.IO;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    /// <summary>
    /// 文本
    /// </summary>
    class RestoreTextResource : RestoreResource
    {
        private string _htmlPath;
        public RestoreTextResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger)
        {
            // The HTML folder lies under the template folder and is only read when Restore reaches
            // the copy step.
            _htmlPath = Path.Combine(templatePath, TextFolder);
        }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Text)
                .Select(s => s.Content as AddClipContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreTextResource)} error. Has null segment");
                        // Returning here skips the HTML copy, and segments rewritten before this
                        // one keep their new paths.
                        return false;
                    }
                    ReplaceMaterialModel(segment.RawModel);
                    ReplaceClipContent(segment);
                }
            }
            // Runs only after every text segment succeeded.
            CopyHtmlToTempFiles();
            return true;
        }
        private void CopyHtmlToTempFiles()
        {
            // Directory.GetFiles throws if the folder is missing and lists top-level files only,
            // not subfolders.
            var htmlFiles = Directory.GetFiles(_htmlPath);
            foreach (var htmlFile in htmlFiles)
            {
                var tempFilePath = Path.Combine(PathUtils.TempFilesCachPath, Path.GetFileName(htmlFile));
                // Overwrite is on, so a same-named file already in the cache is replaced.
                File.Copy(htmlFile, tempFilePath, true);
            }
        }
        private void ReplaceClipContent(AddClipContent segment)
        {
            // The still and video resource strings go through the same path rewrite.
            segment.Resource = ReplaceResourcePath(segment.Resource);
            segment.VideoResource = ReplaceResourcePath(segment.VideoResource);
        }
    }
}
