/*
 * Rewrites cache paths for one audio clip: first the clip's resource string, then, for a
 * local-cache material, the path fields of its raw model. The clip is changed in place and nothing
 * is returned.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复音频
    /// </summary>
    internal class CacheAudioResource
    {
        private AddClipContent _clipContent;

        public CacheAudioResource(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }

        /// <summary>
        /// Takes the audio clip's ClipData, so both constructors end up holding the same kind of
        /// AddClipContent to work on.
        /// </summary>
        public CacheAudioResource(AudioClipContent clipContent)
        {
            _clipContent = clipContent.ClipData;
        }

        public void Repair()
        {
            RepairClipContent();
            RepairRawModel();
        }

        private void RepairClipContent()
        {
            // The resource is read, replaced and set back in that order. It is rewritten whether
            // or not the raw model is a cache resource.
            string resource = ClipContentHelper.GetClipResource(_clipContent);
            resource = ClipContentHelper.ReplaceCachePath(resource);
            ClipContentHelper.ReplaceClipResource(_clipContent, resource);
        }


        private void RepairRawModel()
        {
            var RawModel = _clipContent.RawModel;
            if (RawModel != null)
            {
                // A material that is not a local cache resource keeps all four paths untouched.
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
