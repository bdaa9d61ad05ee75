/*
 * Restores motion segments of a template, whose content is an AddFilterContent rewritten by a
 * fresh RestoreAddFilterContentResource. Segments are visited track by track, and the first one
 * with null or differently typed content stops Restore with a logged error and false.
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
    /// 动画
    /// </summary>
    class RestoreTrackMotionResource : RestoreResource
    {
        public RestoreTrackMotionResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger) { }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Motion)
                .Select(s => s.Content as AddFilterContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreTrackMotionResource)} error. Has null segment");
                        // Earlier motion segments keep the changes already made to them.
                        return false;
                    }
                    new RestoreAddFilterContentResource(segment).Replace();
                }
            }
            // Also reached when no track holds a motion segment.
            return true;
        }
    }
}
