/*
 * Restores the cached thumbnail of an imported video material by extracting a frame from the
 * source when no file exists at the remapped thumbnail path.
 */
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System.IO;
using System.Windows;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class VideoImportMaterialRepair
    {
        private MaterialModel _material;
        private readonly IFileOpration _fileOpration;
        private readonly ILog _logger;

        public VideoImportMaterialRepair(MaterialModel material)
        {
            _material = material;
            _fileOpration = Application.Current.GetService<IFileOpration>();
            _logger = Application.Current.GetService<ILog>();
        }

        public void Repair()
        {
            if (_material == null || !File.Exists(_material.SourceFileAddress))
            {
                return;
            }
            var thumImagePath = ClipContentHelper.ReplaceCachePath(_material.ThumImagePath);
            if (!File.Exists(thumImagePath))
            {
                _logger?.Log(LogType.ERROR, $"start Repair Import video Material.[{_material.SourceFileAddress}]");
                // The frame position is half of FpsLength using integer division, so an FpsLength
                // of 251 gives 125.
                _fileOpration.GetCurrentPicture(EPort.MDWork, _material.SourceFileAddress, thumImagePath, _material.FpsLength / 2);
            }
            // The remapped path is stored even when extraction did not produce a file; a missing
            // source file leaves the material untouched.
            _material.ThumImagePath = thumImagePath;
        }
    }
}
