/*
 * Run before saving to record on the template which materials it uses. Every segment of the video
 * and audio tracks is inspected. Materials with an http(s) download URL go into OnlineResource.
 * Video, AudioRecord and Music materials go into VideoImageAudioMaterial. A clip's filters are
 * checked for online materials too. Both lists skip IDs already present, so a material shared by
 * many segments is listed once.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Linq;

namespace SelneTro.TemplateService.Convert.ModelToFile
{
    class ConvertMaterialResource
    {
        private TemplateModel _template;
        private ILog _logger;
        public ConvertMaterialResource(TemplateModel template, ILog logger)
        {
            _template = template;
            _logger = logger;
        }

        public void Convert()
        {
            foreach(var track in _template.ProjectModel.Tracks)
            {
                foreach(var segment in track.Segments)
                {
                    ConvertSegment(segment);
                }
            }
            foreach (var track in _template.ProjectModel.AudioTracks)
            {
                foreach (var segment in track.Segments)
                {
                    ConvertSegment(segment);
                }
            }
        }

        /// <summary>
        /// Content must be non-null, since RawModel is read directly. Filter materials are only
        /// considered for the online list, not the media list.
        /// </summary>
        private void ConvertSegment(Models.Model.ProjectManagementModel.ProfessionalTrack.Segment segment)
        {
            var material = segment.Content.RawModel;
            AddOnlineResources(material);
            AddVideoImageAudioResources(material);
            var content = segment.Content as AddClipContent;
            if (content != null)
            {
                // The explicit loop type casts each EffectIds entry to AddFilterContent.
                foreach (AddFilterContent filter in content.EffectIds)
                {
                    AddOnlineResources(filter.RawModel);
                }
            }
        }

        private bool IsOnlineResources(MaterialModel material)
        {
            if (!string.IsNullOrEmpty(material.MaterialDownLoadUrl))
            {
                if (material.MaterialDownLoadUrl.StartsWith("http://") || material.MaterialDownLoadUrl.StartsWith("https://"))
                {
                    return true;
                }
            }
            return false;
        }

        private void AddOnlineResources(MaterialModel material)
        {
            if(material == null)
            {
                return;
            }
            // All on an empty list is true, so the first online material is always added. After
            // that, the ID comparison keeps duplicates out.
            if (IsOnlineResources(material) && _template.OnlineResource.All(t => t.ID != material.ID))
            {
                _template.OnlineResource.Add(material);
            }
        }

        private void AddVideoImageAudioResources(MaterialModel material)
        {
            if (material == null)
            {
                return;
            }
            if ((material._Type == SelneTro.Models.MaterialType.Video || material._Type == SelneTro.Models.MaterialType.AudioRecord || material._Type == SelneTro.Models.MaterialType.Music) && _template.VideoImageAudioMaterial.All(t => t.ID != material.ID))
            {
                _template.VideoImageAudioMaterial.Add(material);
            }
        }
    }
}
