/*
 * Runs the still-image repair on a clip's material, then passes the resulting preview path to
 * ReplaceClipResource so the clip uses the restored preview. Clips without a material are skipped.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairImageResCache
    {
        private AddClipContent _clipContent;
        public RepairImageResCache(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        public void Repair()
        {
            var material = _clipContent.RawModel;
            if (material == null)
            {
                return;
            }
            var repair = new ImageImportMaterialRepair(material);
            repair.Repair();
            _clipContent.ReplaceClipResource(material.PreviewPath);
        }
    }
}
