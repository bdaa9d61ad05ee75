/*
 * Rewrites cached paths for an animation effect in two passes. The first pass covers the values in
 * the effect's property dictionary. The second runs only when the raw material is a local cache
 * resource and covers its EffectJson values and path fields. The "resource" property is handled
 * through the helper's effect-resource getter and setter, while every other property value is
 * turned into text and passed through cache-path replacement. The filter content is changed in
 * place.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.StorageService.Helper;
using System.Linq;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复特效
    /// </summary>
    internal class CacheEffectResource
    {
        private AddFilterContent _filterContent;

        public CacheEffectResource(AddFilterContent filterContent)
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
            // The keys are copied with ToArray so that values can be written back into the same
            // dictionary during the loop.
            foreach (var key in data.Keys.ToArray())
            {
                string path = data[key].ToString();
                // The key is matched case-insensitively, so "Resource" or "RESOURCE" also take
                // this branch. The value is rewritten only when the helper manages to read it; a
                // failed read leaves it as it was.
                if (key.ToString().ToLower() == "resource")
                {
                    if (ClipContentHelper.GetEffectResource(_filterContent, out string resource))
                    {
                        resource = ClipContentHelper.ReplaceCachePath(resource);
                        ClipContentHelper.SetEffectResource(_filterContent, resource);
                    }
                }
                else
                {
                    // Every non-resource value is stored back as a string, whatever type it held
                    // before.
                    path = ClipContentHelper.ReplaceCachePath(path);
                    data[key] = path;
                }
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
                    // A null EffectJson skips only the JSON values; the path fields below are
                    // still rewritten.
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

        private void RepairEffectDistort()
        {
            var RawModel = _filterContent.RawModel;
            if (RawModel != null)
            {
                RawModel.SetOverlayEffectsDistort("0");
            }
        }
    }
}
