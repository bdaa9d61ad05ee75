/*
 * Rewrites cached paths for a filter effect. It first rewrites every value in the filter's
 * property dictionary. Then, for a local-cache raw material, it rewrites each EffectJson value and
 * the raw model's path fields. No property key is treated specially, so a resource entry goes
 * through the same plain replacement as the rest.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;
using System.Linq;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复滤镜
    /// </summary>
    internal class CacheFilterResource
    {
        private AddFilterContent _filterContent;

        public CacheFilterResource(AddFilterContent filterContent)
        {
            _filterContent = filterContent;
        }

        public void Repair()
        {
            RepairFilterContent();
            RepairRawModel();
        }

        private void RepairFilterContent()
        {
            var data = _filterContent.Property;
            // The loop runs over a copy of the keys so each entry can be overwritten in the same
            // dictionary. Each value is stored back in its replaced string form.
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
                // The property pass above runs regardless of this check; only the raw model
                // depends on it. A null EffectJson skips just the JSON values and still lets the
                // path fields be rewritten.
                if (ClipContentHelper.IsLocalCacheResource(RawModel))
                {
                    var effectJson = RawModel.EffectJson;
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
