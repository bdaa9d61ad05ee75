/*
 * Wraps GIF repair for a clip: it repairs the clip's material, then points the clip at the
 * material's new preview path through ReplaceClipResource. A clip without a material is skipped.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairGifResCache
    {
        private AddClipContent _clipContent;
        public RepairGifResCache(AddClipContent clipContent)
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
            var repair = new GifImportMaterialRepair(material);
            repair.Repair();
            _clipContent.ReplaceClipResource(material.PreviewPath);
        }
    }
}
