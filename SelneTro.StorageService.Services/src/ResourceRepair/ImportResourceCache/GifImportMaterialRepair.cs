/*
 * Regenerates the cached preview and thumbnail files for an imported GIF material. Animated GIFs
 * become an MP4 preview at 25 frames per second via FFmpeg, plus a thumbnail frame. Single-frame
 * GIFs become a JPEG preview. Either way the preview is written to the remapped preview path.
 */
using SelneTro.Common.Utls;
using SelneTro.FFmpeg.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class GifImportMaterialRepair
    {
        private MaterialModel _material;
        private IFileOpration _fileOpration;
        private IFFmpeg _ffmpeg;
        private readonly ILog _logger;

        public GifImportMaterialRepair(MaterialModel material)
        {
            _material = material;
            _fileOpration = Application.Current.GetService<IFileOpration>();
            _logger = Application.Current.GetService<ILog>();
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
        }

        public void Repair()
        {
            if (_material != null && System.IO.File.Exists(_material.SourceFileAddress))
            {
                // A source whose extension is not .gif, compared case-insensitively, is left
                // unchanged.
                if (!System.IO.Path.GetExtension(_material.SourceFileAddress).ToLower().Equals(".gif"))
                {
                    return;
                }
                _logger?.Log(LogType.ERROR, $"start Repair Import gif Material.[{_material.SourceFileAddress}]");
                string convertDir = PathUtils.VideoConvertCachePath;
                if (!Directory.Exists(convertDir))
                {
                    Directory.CreateDirectory(convertDir);
                }
                var previewPath = ClipContentHelper.ReplaceCachePath(_material.PreviewPath);
                _material.PreviewPath = previewPath;
                // More than one frame takes the video route; a frame count of one or less takes
                // the JPEG route.
                if (ImageSourceUtil.GetFramesOfGif(_material.SourceFileAddress) > 1)
                {
                    var mp4FilePath = previewPath;
                    // An existing preview file is reused, so an earlier conversion is not redone.
                    if (!System.IO.File.Exists(mp4FilePath))
                    {
                        string arguments = $"-i \"{_material.SourceFileAddress}\" -r 25 \"{mp4FilePath}\"";
                        _ffmpeg.RunCommand(arguments, Output);
                    }

                    _material.PreviewPath = mp4FilePath;
                    var thumImagePath = ClipContentHelper.ReplaceCachePath(_material.ThumImagePath);
                    _material.ThumImagePath = thumImagePath;
                    // An existing thumbnail ends the repair here; both paths have already been
                    // stored on the material.
                    if (File.Exists(thumImagePath))
                    {
                        return;
                    }
                    // The thumbnail frame is taken at half of FpsLength using integer division: an
                    // FpsLength of 125 gives 62.
                    _fileOpration.GetCurrentPicture(EPort.MDWork, _material.SourceFileAddress, thumImagePath,_material.FpsLength/2);
                    _material.ThumImagePath = thumImagePath;
                }
                else
                {
                    var jpegFilePath = previewPath;
                    // The same reuse rule applies to the JPEG preview, and this route does not
                    // touch the thumbnail path.
                    if (!System.IO.File.Exists(jpegFilePath))
                    {
                        ImageSourceUtil.ConvertGifToJpg(_material.SourceFileAddress, jpegFilePath);
                    }
                    _material.PreviewPath = jpegFilePath;
                }
            }
        }

        /// <summary>
        /// Discards FFmpeg's output lines.
        /// </summary>
        private void Output(object sendProcess, DataReceivedEventArgs output)
        {

        }
    }
}
