/*
 * Rewrites cached paths for one subtitle clip. The clip's resource string is rewritten first.
 * Then, when the raw material is a local cache resource, its edit, full-screen, play, material,
 * preview, source, text-video and thumbnail paths are rewritten. This is a wider set of fields
 * than the animation or audio repair covers. Each value goes through the helper's cache-path
 * replacement and is written back into the same object.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复字幕下元素
    /// </summary>
    internal class CacheTextResource
    {
        private AddClipContent _clipContent;

        public CacheTextResource(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        public void Repair()
        {
            RepairClipContent();
            RepairRawModel();
        }

        private void RepairClipContent()
        {
            // The resource string is rewritten unconditionally; only the raw-model pass below
            // depends on the local-cache check.
            string resource = ClipContentHelper.GetClipResource(_clipContent);
            resource = ClipContentHelper.ReplaceCachePath(resource);
            ClipContentHelper.ReplaceClipResource(_clipContent, resource);
        }

        private void RepairRawModel()
        {
            var RawModel = _clipContent.RawModel;
            if (RawModel != null)
            {
                // A material that is not a local cache resource keeps every field as stored,
                // because none of the assignments below run.
                if (ClipContentHelper.IsLocalCacheResource(RawModel))
                {
                    string path;

                    path = RawModel.EditUrl;
                    RawModel.EditUrl = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.FullScreenUrl;
                    RawModel.FullScreenUrl = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.MaterialPath;
                    RawModel.MaterialPath = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.PlayUrl;
                    RawModel.PlayUrl = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.PreviewPath;
                    RawModel.PreviewPath = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.SourceFileAddress;
                    RawModel.SourceFileAddress = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.TextVideoPath;
                    RawModel.TextVideoPath = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.ThumImagePath;
                    RawModel.ThumImagePath = ClipContentHelper.ReplaceCachePath(path);
                }
            }
        }
    }
}
