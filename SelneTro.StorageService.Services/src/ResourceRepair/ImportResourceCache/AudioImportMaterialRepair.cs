/*
 * Remaps the thumbnail path of an imported audio material when it refers to a system resource and
 * the source file still exists; the preview path is left alone.
 */
using SelneTro.Models;
using System.IO;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class AudioImportMaterialRepair
    {
        private MaterialModel _material;

        public AudioImportMaterialRepair(MaterialModel material)
        {
            _material = material;
        }

        public void Repair()
        {
            // A null material or a missing source changes nothing.
            if (_material == null || !File.Exists(_material.SourceFileAddress))
            {
                return;
            }
            var thumImagePath = ClipContentHelper.ReplaceSystemResourcePath(_material.ThumImagePath, out var isSystem);
            if (isSystem)
            {
                _material.ThumImagePath = thumImagePath;
            }
        }
    }
}
