/*
 * Copies the user's video files from a template's tracks into the save folder, skipping system
 * materials, other segment types and segments with no raw model. A source keeps its plain file
 * name unless that name is already taken by a file not yet copied from the same path. A missing
 * source logs an error and returns false, and earlier copies stay in place.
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

namespace SelneTro.TemplateService.Convert.ModelToFile
{
    class CopyVideoImageResource : CopyResource
    {
        /// <summary>
        /// Source paths met so far by this instance; a repeat of one resolves to the plain name,
        /// which already exists, so nothing is copied again.
        /// </summary>
        private readonly HashSet<string> _copiedFiles = new HashSet<string>();

        public CopyVideoImageResource(string saveDir, TemplateModel template, ILog logger) : base(saveDir, template, logger)
        {

        }

        public override bool Copy()
        {
            foreach (var track in _template.ProjectModel.Tracks)
            {
                foreach (var videoSegment in track.Segments.Where(t => t.Content.RawModel != null && !t.Content.RawModel.IsSystem && t.Type == MaterialType.Video).Select(s => s.Content as AddClipContent))
                {
                    var sourceFile = videoSegment.RawModel.SourceFileAddress;
                    var templateFile = Path.Combine(_saveDir, Path.GetFileName(sourceFile));
                    // For C:\a\clip.mp4 and then D:\b\clip.mp4, the first is saved as clip.mp4;
                    // the second finds that name taken and becomes its path's MD5 string plus
                    // "_clip.mp4".
                    if (File.Exists(templateFile) && !_copiedFiles.Contains(sourceFile))
                    {
                        // Another file has this name: this one is named after its path, as the restore looks it up.
                        templateFile = Path.Combine(_saveDir, $"{sourceFile.GetMD5String()}_{Path.GetFileName(sourceFile)}");
                    }
                    _copiedFiles.Add(sourceFile);
                    if (!File.Exists(templateFile))
                    {
                        if (!File.Exists(sourceFile))
                        {
                            _logger?.Log(LogType.Error, $"CopyVideoImageResource Fail. Can not find SourceFileAddress[{sourceFile}]");
                            return false;
                        }
                        File.Copy(sourceFile, templateFile);
                    }
                }
            }
            return true;
        }
    }
}
