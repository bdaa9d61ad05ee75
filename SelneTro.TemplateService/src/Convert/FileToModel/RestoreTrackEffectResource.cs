/*
 * Restores effect segments of a template by handing each one's AddFilterContent to a fresh
 * RestoreAddFilterContentResource. Tracks and segments are handled in order, and the first segment
 * with null or differently typed content makes Restore log and return false, leaving earlier
 * segments already rewritten.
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
    /// 十大特效
    /// </summary>
    class RestoreTrackEffectResource : RestoreResource
    {
        public RestoreTrackEffectResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger) { }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Effect)
                .Select(s => s.Content as AddFilterContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreTrackEffectResource)} error. Has null segment");
                        return false;
                    }
                    // A new restorer per segment, so no state carries from one segment to the
                    // next.
                    new RestoreAddFilterContentResource(segment).Replace();
                }
            }
            // Also reached when no track holds an effect segment.
            return true;
        }
    }
}
