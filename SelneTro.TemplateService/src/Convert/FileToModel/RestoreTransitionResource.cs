/*
 * Restores transition segments by rewriting each TransitionContent's property dictionary through
 * ReplaceEffectJson, then its raw material model through ReplaceMaterialModel. The first segment
 * whose content is null or not a TransitionContent stops Restore with a logged error and false,
 * leaving earlier segments already rewritten.
 */
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    //转场
    class RestoreTransitionResource : RestoreResource
    {
        public RestoreTransitionResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger) { }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Transition)
                .Select(s => s.Content as TransitionContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreTransitionResource)} error. Has null segment");
                        return false;
                    }
                    // The property is handled before the material model, the reverse of the text
                    // restorer's order.
                    ReplaceClipContent(segment);
                    ReplaceMaterialModel(segment.RawModel);
                }
            }
            return true;
        }
        private void ReplaceClipContent(Models.JsonModels.TransitionContent segment)
        {
            // The explicit cast throws InvalidCastException if Property holds any other type,
            // while a null Property passes through as null.
            ReplaceEffectJson((Dictionary<object, object>)segment.Property);
        }
    }
}
