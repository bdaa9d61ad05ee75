/*
 * Restores filter segments of a template, passing each AddFilterContent to its own
 * RestoreAddFilterContentResource. Processing follows track and segment order and ends at the
 * first segment whose content is null or not an AddFilterContent, which is logged and returns
 * false.
 */
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    /// <summary>
    /// 滤镜
    /// </summary>
    class RestoreTrackFilterResource : RestoreResource
    {
        public RestoreTrackFilterResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger) { }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Filter)
                .Select(s => s.Content as AddFilterContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreTrackFilterResource)} error. Has null segment");
                        // Segments handled before this one are already rewritten and stay so.
                        return false;
                    }
                    new RestoreAddFilterContentResource(segment).Replace();
                }
            }
            // Also reached when no track holds a filter segment.
            return true;
        }
    }
}
