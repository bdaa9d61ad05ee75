/*
 * Rewrites the cache paths of a clip's bubble material. Only the bubble model is touched; the
 * clip's own resource and raw model are left alone.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复气泡文字
    /// </summary>
    internal class CacheBubbleTextResource
    {
        private AddClipContent _clipContent;

        public CacheBubbleTextResource(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        public void Repair()
        {
            RepairRawModel();
        }

        private void RepairRawModel()
        {
            var bubbleMaterial = _clipContent.BubbleMaterial;
            // A clip without a bubble leaves nothing to do. The four paths are rewritten only when
            // the helper marks the bubble as a local cache resource, and TextVideoPath is included
            // alongside the preview, source and thumbnail paths.
            if (bubbleMaterial != null)
            {
                if (ClipContentHelper.IsLocalCacheResource(bubbleMaterial))
                {
                    string path;

                    path = bubbleMaterial.PreviewPath;
                    bubbleMaterial.PreviewPath = ClipContentHelper.ReplaceCachePath(path);

                    path = bubbleMaterial.SourceFileAddress;
                    bubbleMaterial.SourceFileAddress = ClipContentHelper.ReplaceCachePath(path);

                    path = bubbleMaterial.TextVideoPath;
                    bubbleMaterial.TextVideoPath = ClipContentHelper.ReplaceCachePath(path);

                    path = bubbleMaterial.ThumImagePath;
                    bubbleMaterial.ThumImagePath = ClipContentHelper.ReplaceCachePath(path);
                }
            }
        }
    }
}
