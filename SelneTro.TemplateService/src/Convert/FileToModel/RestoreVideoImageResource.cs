using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    /// <summary>
    /// 视频和图片
    /// </summary>
    class RestoreVideoImageResource : RestoreResource
    {
        private string _videoPath;
        private Dictionary<string, string> _dicVideo;
        public RestoreVideoImageResource(string templatePath, TemplateModel templateModel, ILog logger) : base(templatePath, templateModel, logger)
        {
            // The media folder is scanned once in the constructor. A missing folder throws there,
            // before Restore runs.
            _videoPath = Path.Combine(_templatePath, MediaFolder);
            InitReplaceVideos();
        }
        private void InitReplaceVideos()
        {
            var videos = Directory.GetFiles(_videoPath);
            _dicVideo = new Dictionary<string, string>();
            foreach (var video in videos)
            {
                // The map is keyed by bundled file name. A file whose name another took was bundled
                // under the MD5 of its source path before the name.
                _dicVideo[Path.GetFileName(video)] = video;
            }
        }
        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.Tracks)
            {
                // Only Video segments are handled. Images travel under the same type.
                var segmentContents = track.Segments.Where(t => t.Type == MaterialType.Video)
                .Select(s => s.Content as AddClipContent);
                foreach (var segment in segmentContents)
                {
                    if (segment == null)
                    {
                        _logger.Log(LogType.Error, $"{nameof(RestoreVideoImageResource)} error. Has null segment");
                        return false;
                    }
                    ReplaceMaterialModel(segment.RawModel);
                    ReplaceClipContent(segment);
                    // Filters attached to the clip are rewritten together with the clip itself.
                    ReplaceFilter(segment.EffectIds);
                }
            }
            return true;
        }
        protected override void ReplaceMaterialModel(MaterialModel material)
        {
            if (material != null)
            {
                string sourceFile = material.SourceFileAddress;
                string fileName = Path.GetFileName(sourceFile);
                // Matching is by the path's MD5 and file name, then by file name alone. For example, a
                // saved "D:\\a\\clip.mp4" maps to "<template>\\<MediaFolder>\\clip.mp4" if that file
                // is bundled. Otherwise the original path is kept.
                if (_dicVideo.TryGetValue($"{sourceFile.GetMD5String()}_{fileName}", out var resoucePath) || _dicVideo.TryGetValue(fileName, out resoucePath))
                {
                    sourceFile = resoucePath;
                }
                // The preview is pointed at the source file itself, whether or not it was
                // replaced.
                material.PreviewPath = sourceFile;
                material.SourceFileAddress = sourceFile;
            }
            // The base replacement still runs on null and runs after the local remap, so it sees
            // the already remapped path.
            base.ReplaceMaterialModel(material);
        }
        private void ReplaceClipContent(AddClipContent segment)
        {
            // The protocol prefix is split off so the lookup uses the bare path, and it is
            // then put back in front of the remapped path.
            GetResourceHeader(segment.Resource, out var fileProtocol, out var filePath);
            string fileName = Path.GetFileName(filePath);
            if (_dicVideo.TryGetValue($"{filePath.GetMD5String()}_{fileName}", out var resoucePath) || _dicVideo.TryGetValue(fileName, out resoucePath))
            {
                filePath = resoucePath;
            }
            filePath = fileProtocol + filePath;
            segment.Resource = ReplaceResourcePath(filePath);
        }
        private void ReplaceFilter(List<Models.JsonModels.AddFilterContent> effectIds)
        {
            // A null EffectIds list throws here.
            foreach (var effectId in effectIds)
            {
                new RestoreAddFilterContentResource(effectId).Replace();
            }

        }
    }
}
