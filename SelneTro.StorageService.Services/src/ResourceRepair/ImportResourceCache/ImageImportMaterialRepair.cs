/*
 * Restores the cached preview and thumbnail of an imported still image. When either file is
 * missing at its remapped cache path, IFileOpration produces temporary files, which are copied
 * into place and then deleted.
 */
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System.IO;
using System.Windows;
using SelneTro.DependencyInjection;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class ImageImportMaterialRepair
    {
        private MaterialModel _material;
        private ILog _logger;
        private IFileOpration _fileOpration;
        private ThumbManager _thumbManager;
        public ImageImportMaterialRepair(MaterialModel material)
        {
            _material = material;
            _fileOpration = Application.Current.GetService<IFileOpration>();
            _logger = Application.Current.GetService<ILog>();
            // The ThumbManager works under PathUtils.ThumbCachePath and is handed to
            // GetPicturePreviewPath.
            _thumbManager = new ThumbManager(_logger, PathUtils.ThumbCachePath);
        }

        public void Repair()
        {
            if (_material == null || !File.Exists(_material.SourceFileAddress))
            {
                return;
            }
            var previewPath = ClipContentHelper.ReplaceCachePath(_material.PreviewPath);
            var thumImagePath = ClipContentHelper.ReplaceCachePath(_material.ThumImagePath);
            // FpsLength is set to 125 for every image whose source exists, whether or not any file
            // is regenerated.
            _material.FpsLength = 125;
            // Both files are regenerated together, even when only one of them is missing.
            if (!File.Exists(previewPath) || !File.Exists(thumImagePath))
            {
                _logger?.Log(LogType.ERROR, $"start Repair Import image Material.[{_material.SourceFileAddress}]");
                string tempThumbFileName;
                var tempPreviewFile = _fileOpration.GetPicturePreviewPath(_material.SourceFileAddress, _thumbManager,
                    out tempThumbFileName);
                // Each copy overwrites its target; a missing temporary file is logged, and the
                // other file is still handled.
                if (File.Exists(tempPreviewFile))
                {
                    File.Copy(tempPreviewFile, previewPath, true);
                    _material.PreviewPath = previewPath;
                }
                else
                {
                    _logger?.Log(LogType.ERROR, $"RepairPreviewPath Fail:MaterialID={_material.ID},SourceFileAddress={_material.SourceFileAddress},PreviewPath={_material.PreviewPath}");
                }
                if (File.Exists(tempThumbFileName))
                {
                    File.Copy(tempThumbFileName, thumImagePath, true);
                }
                else
                {
                    _logger?.Log(LogType.ERROR, $"RepairThumbnailPath Fail:MaterialID={_material.ID},SourceFileAddress={_material.SourceFileAddress},ThumImagePath={_material.ThumImagePath}");
                }
                // The temporary files are removed after copying so they do not stay behind next to
                // the cache.
                if (File.Exists(tempPreviewFile))
                {
                    File.Delete(tempPreviewFile);
                }
                if (File.Exists(tempThumbFileName))
                {
                    File.Delete(tempThumbFileName);
                }
            }
            // Both remapped paths are stored whether or not regeneration succeeded.
            _material.PreviewPath = previewPath;
            _material.ThumImagePath = thumImagePath;
        }
    }
}
