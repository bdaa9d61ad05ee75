/*
 * Runs the general audio repair on a clip's material. That repair only remaps the thumbnail path,
 * so unlike the AAC route no ReplaceClipResource call follows.
 */
using SelneTro.Models.JsonModels;

namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairMusicResCache
    {
        private AddClipContent _clipContent;

        public RepairMusicResCache(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        /// <summary>
        /// AudioClipContent callers are served through its ClipData.
        /// </summary>
        public RepairMusicResCache(AudioClipContent clipContent)
        {
            _clipContent = clipContent.ClipData;
        }

        public void Repair()
        {
            var material = _clipContent.RawModel;
            if (material == null)
            {
                return;
            }
            var repair = new AudioImportMaterialRepair(material);
            repair.Repair();
        }
    }
}
