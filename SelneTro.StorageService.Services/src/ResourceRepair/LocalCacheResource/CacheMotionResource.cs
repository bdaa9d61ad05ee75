/*
 * Rewrites cached paths in a filter content with the same steps as the filter repair. All property
 * values are rewritten first. Then, when the material is a local cache resource, the EffectJson
 * values and raw-model paths are rewritten. The filter content is changed in place and nothing is
 * returned.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;
using System.Linq;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复滤镜
    /// </summary>
    internal class CacheMotionResource
    {
        private AddFilterContent _filterContent;

        public CacheMotionResource(AddFilterContent filterContent)
        {
            _filterContent = filterContent;
        }

        /// <summary>
        /// Runs the property pass and then the raw-model pass. Only the second pass is gated by the
        /// local-cache check.
        /// </summary>
        public void Repair()
        {
            RepairFilterContent();
            RepairRawModel();
        }

        private void RepairFilterContent()
        {
            var data = _filterContent.Property;
            // ToArray copies the keys first, so writing data[key] inside the loop does not touch
            // the collection being enumerated. Every value is written back as the string that
            // ReplaceCachePath returns.
            foreach (var key in data.Keys.ToArray())
            {
                string path = data[key].ToString();
                path = ClipContentHelper.ReplaceCachePath(path);
                data[key] = path;
            }
        }


        private void RepairRawModel()
        {
            var RawModel = _filterContent.RawModel;
            if (RawModel != null)
            {
                if (ClipContentHelper.IsLocalCacheResource(RawModel))
                {
                    var effectJson = RawModel.EffectJson;
                    // Each EffectJson value is replaced through a key snapshot for the same
                    // reason. A null EffectJson skips only this part.
                    if (effectJson != null)
                    {
                        foreach (var key in effectJson.Keys.ToArray())
                        {
                            string data = effectJson[key];
                            effectJson[key] = ClipContentHelper.ReplaceCachePath(data);
                        }
                    }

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
