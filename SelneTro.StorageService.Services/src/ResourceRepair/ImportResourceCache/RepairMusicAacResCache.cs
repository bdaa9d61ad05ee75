/*
 * Runs the AAC audio repair on a clip's material, then hands the regenerated MP3 preview path to
 * ReplaceClipResource.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;


namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairMusicAacResCache
    {
        private AddClipContent _clipContent;
        
        public RepairMusicAacResCache(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        /// <summary>
        /// An AudioClipContent is repaired through its ClipData, so both constructors end up
        /// working on an AddClipContent.
        /// </summary>
        public RepairMusicAacResCache(AudioClipContent clipContent)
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
            var repair = new AudioAacImportMaterialRepair(material);
            repair.Repair();
            _clipContent.ReplaceClipResource(material.PreviewPath);
        }
    }
}
