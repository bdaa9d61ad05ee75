/*
 * Passes a clip's material to the video repair, which only restores the thumbnail. The clip's own
 * resource is not replaced, and clips without a material are skipped.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairVideoResCache
    {
        private readonly AddClipContent _clipContent;

        public RepairVideoResCache(AddClipContent clipContent)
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
            var repairVideoCache = new VideoImportMaterialRepair(material);
            repairVideoCache.Repair();
        }
    }
}
