/*
 * Restore step for animated titles. In every track of ProjectModel.Tracks, each Animated_titles
 * segment has its material paths and its Resource path rewritten. Restore fails at the first such
 * segment whose content is not an AddClipContent.
 */
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    class RestoreAnimationResource : RestoreResource
    {
        public RestoreAnimationResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger)
        {

        }

        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                // The "as" cast turns content of any other type into null. Such content is logged
                // as a null segment and aborts the whole step.
                foreach (var animationSegment in track.Segments.Where(t => t.Type == Models.MaterialType.Animated_titles).Select(s => s.Content as AddClipContent))
                {
                    if (animationSegment == null)
                    {
                        _logger.Log(LogType.Error, "RestoreAnimationResource error. Has null segment");
                        return false;
                    }
                    ReplaceMaterialModel(animationSegment.RawModel);
                    ReplaceClipContent(animationSegment);
                }
            }
            return true;
        }

        private void ReplaceClipContent(AddClipContent segment)
        {
            segment.Resource = ReplaceResourcePath(segment.Resource);
        }
    }
}
