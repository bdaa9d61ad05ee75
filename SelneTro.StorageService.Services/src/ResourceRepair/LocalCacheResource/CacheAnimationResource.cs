/*
 * Rewrites the cached-resource paths of one dynamic-graph clip: first the clip's own resource
 * string, then four path fields of its raw material model. Each path passes through the helper's
 * cache-path replacement and is written back in place, so the clip object passed in is changed
 * directly.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复动图
    /// </summary>
    internal class CacheAnimationResource
    {
        private AddClipContent _clipContent;

        public CacheAnimationResource(AddClipContent clipContent)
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
            // The clip resource is rewritten without the local-cache check that the raw model gets
            // below.
            string resource = ClipContentHelper.GetClipResource(_clipContent);
            resource = ClipContentHelper.ReplaceCachePath(resource);
            ClipContentHelper.ReplaceClipResource(_clipContent, resource);
        }


        private void RepairRawModel()
        {
            var RawModel = _clipContent.RawModel;
            if (RawModel != null)
            {
                // Raw-model paths are touched only when the helper reports the material as a local
                // cache resource; otherwise they stay as stored.
                if (ClipContentHelper.IsLocalCacheResource(RawModel))
                {
                    string path;

                    path = RawModel.MaterialPath;
                    RawModel.MaterialPath = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.PreviewPath;
                    RawModel.PreviewPath = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.SourceFileAddress;
                    RawModel.SourceFileAddress = ClipContentHelper.ReplaceCachePath(path);

                    path = RawModel.ThumImagePath;
                    RawModel.ThumImagePath = ClipContentHelper.ReplaceCachePath(path);
                }
            }
        }
    }
}
