/*
 * Points the audio segments of a template being loaded at the copies stored in the template's
 * audio folder. The constructor indexes that folder by file name. Restore then walks every audio
 * record and music segment on every audio track, rewriting the material's source and preview paths
 * and the clip's resource string. Each lookup tries the path-hash-prefixed name before the plain
 * file name, matching how the copy side names clashing files.
 */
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
    class RestoreAudioResource : RestoreResource
    {
        private string _audioPath;
        /// <summary>
        /// Maps each file name in the audio folder to its full path; it is filled once in the
        /// constructor, so files added later are not seen.
        /// </summary>
        private Dictionary<string, string> _dicAudio;
        public RestoreAudioResource(string templatePath,TemplateModel templateModel, ILog logger) : base(templatePath,templateModel, logger)
        {
            _audioPath = Path.Combine(templatePath, AudioFolder);
            InitReplaceAudios();
        }

        private void InitReplaceAudios()
        {
            string[] files = Directory.GetFiles(_audioPath);
            _dicAudio = new Dictionary<string, string>();
            foreach (var file in files)
            {
                _dicAudio[Path.GetFileName(file)] = file;
            }
        }

        public override bool Restore()
        {
            foreach (var track in _templateModel.ProjectModel.AudioTracks)
            {
                // A segment whose content is not an AddClipContent also becomes null here and ends
                // the restore with false, after earlier segments have already been rewritten.
                foreach (var audioSegment in track.Segments.Where(t => t.Type == MaterialType.AudioRecord || t.Type == MaterialType.Music).Select(s => s.Content as AddClipContent))
                {
                    if (audioSegment == null)
                    {
                        _logger.Log(LogType.Error, "RestoreAudioResource error. Has null segment");
                        return false;
                    }
                    ReplaceMaterialModel(audioSegment.RawModel);
                    ReplaceClipContent(audioSegment);
                }
            }
            return true;
        }

        protected override void ReplaceMaterialModel(MaterialModel material)
        {
            if (material != null)
            {
                var sourceFile = material.SourceFileAddress;
                var fileName = Path.GetFileName(sourceFile);
                // For C:\music\a.mp3 the first key tried is the MD5 string of that whole path plus
                // "_a.mp3", then "a.mp3"; with no match the original path stays and is still
                // copied into PreviewPath.
                if (_dicAudio.TryGetValue($"{sourceFile.GetMD5String()}_{fileName}", out string path) || _dicAudio.TryGetValue(fileName, out path))
                {
                    sourceFile = path;
                }
                material.PreviewPath = sourceFile;
                material.SourceFileAddress = sourceFile;
            }
            base.ReplaceMaterialModel(material);
        }

        private void ReplaceClipContent(AddClipContent segment)
        {
            // Only the part after the head is looked up; the head is put back in front before
            // ReplaceResourcePath.
            GetResourceHeader(segment.Resource, out string head, out string resource);
            var name = Path.GetFileName(resource);
            if (_dicAudio.TryGetValue($"{resource.GetMD5String()}_{name}", out string path) || _dicAudio.TryGetValue(name, out path))
                resource = path;
            resource = head + resource;
            segment.Resource = ReplaceResourcePath(resource);
        }
    }
}
