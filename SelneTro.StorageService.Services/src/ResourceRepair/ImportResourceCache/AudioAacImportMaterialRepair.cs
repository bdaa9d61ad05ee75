/*
 * Rebuilds the cached preview of an imported AAC audio material and remaps its thumbnail path.
 * Repair converts the source to an MP3 preview with FFmpeg only when no file exists at the
 * remapped preview path.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using SelneTro.Common.Utls;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.DependencyInjection;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class AudioAacImportMaterialRepair
    {
        private MaterialModel _material;
        private readonly ILog _logger;
        private IFFmpeg _ffmpeg;

        public AudioAacImportMaterialRepair(MaterialModel material)
        {
            _material = material;
            _logger = Application.Current.GetService<ILog>();
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
        }

        public void Repair()
        {
            // A null material or a missing source file leaves everything unchanged.
            if (_material == null || !File.Exists(_material.SourceFileAddress))
            {
                return;
            }

            _logger?.Log(LogType.ERROR, $"start Repair Import audio aac Material.[{_material.SourceFileAddress}]");
            string convertDir = PathUtils.MusicConvertCachePath;
            if (!Directory.Exists(convertDir))
            {
                Directory.CreateDirectory(convertDir);
            }
            var previewPath = ClipContentHelper.ReplaceCachePath(_material.PreviewPath);
            // The remapped preview path is stored before conversion, so the material points at it
            // even if FFmpeg produces nothing.
            _material.PreviewPath = previewPath;
            if (!File.Exists(previewPath))
            {
                // Runs only when the preview is missing; an existing file at that path is reused
                // as is.
                string arguments = $"-i \"{_material.SourceFileAddress}\" -b 1500 -ar 8000 -ac 2 -ab 32 -f mp3 \"{previewPath}\"";
                _ffmpeg.RunCommand(arguments, Output);
            }
            var thumImagePath = ClipContentHelper.ReplaceSystemResourcePath(_material.ThumImagePath, out var isSystem);
            // The thumbnail path is replaced only when ReplaceSystemResourcePath reports a system
            // resource; other thumbnails keep their path.
            if (isSystem)
            {
                _material.ThumImagePath = thumImagePath;
            }
        }

        /// <summary>
        /// Receives FFmpeg's output lines and discards them.
        /// </summary>
        private void Output(object sendProcess, DataReceivedEventArgs output)
        {

        }
    }
}
