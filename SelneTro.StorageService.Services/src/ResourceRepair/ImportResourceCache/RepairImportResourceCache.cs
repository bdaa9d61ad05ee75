/*
 * Routes each clip to the repair class for its kind of material. Media clips go to the GIF,
 * still-image or video repair, and music clips go to the AAC or general audio repair. Clips with
 * no material, another material type or a missing source file are passed over.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using SelneTro.DependencyInjection;


namespace SelneTro.StorageService.Services.ResourceRepair.ImportResourceCache
{
    internal class RepairImportResourceCache
    {
        private readonly ILog _logger;

        public RepairImportResourceCache()
        {
            _logger = Application.Current.GetService<ILog>();
        }

        /// <summary>
        /// clipContents must not be null; clips are repaired one at a time in list order.
        /// </summary>
        public void Repair(List<AddClipContent> clipContents)
        {
            foreach (var clipContent in clipContents)
            {
                var material = clipContent.RawModel;
                if (material == null)
                {
                    continue;
                }
                if (material._Type == MaterialType.Media)
                {
                    RepairVideoOrPicture(clipContent);
                }
                else if (material._Type == MaterialType.Music)
                {
                    RepairAudio(clipContent);
                }
            }
        }

        private void RepairVideoOrPicture(AddClipContent clipContent)
        {
            var material = clipContent.RawModel;
            var sourceFile = material.SourceFileAddress;
            if (!File.Exists(sourceFile))
            {
                return;
            }
            // The extension test comes before the Category test, so a .gif file is handled as a
            // GIF even when it is categorized as a picture. ".GIF" matches as well because of
            // ToLower.
            if (Path.GetExtension(sourceFile).ToLower().Equals(".gif"))
            {
                var repair = new RepairGifResCache(clipContent);
                repair.Repair();
                return;
            }
            if (material.Category == MediaType.Pictures)
            {
                var repair = new RepairImageResCache(clipContent);
                repair.Repair();
                return;
            }
            // Anything that is neither a GIF nor in the Pictures category is treated as video.
            var repairVideo = new RepairVideoResCache(clipContent);
            repairVideo.Repair();
        }

        private void RepairAudio(AddClipContent clipContent)
        {
            var material = clipContent.RawModel;
            var sourceFile = material.SourceFileAddress;
            if (!File.Exists(sourceFile))
            {
                return;
            }
            // ".aac" in any letter case selects the AAC repair, which also rebuilds the preview;
            // other audio gets only the thumbnail remap.
            if (Path.GetExtension(sourceFile).ToLower().Equals(".aac"))
            {
                var repair = new RepairMusicAacResCache(clipContent);
                repair.Repair();
                return;
            }
            var repairAudio = new RepairMusicResCache(clipContent);
            repairAudio.Repair();
        }
    }
}
