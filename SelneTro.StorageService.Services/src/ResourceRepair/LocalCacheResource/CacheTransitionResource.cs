/*
 * Rewrites cached paths for one transition, which may arrive as either of two content types. The
 * property dictionary values are always rewritten. The cover image of an AddTransitionContent's
 * video transition is rewritten when present. For a local-cache raw material, its EffectJson
 * values and its material, preview and source paths follow.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;
using System.Linq;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复转场
    /// </summary>
    internal class CacheTransitionResource
    {
        /// <summary>
        /// Only one of these two fields is set per instance. The later methods use the
        /// AddTransitionContent when it is present and otherwise fall back to the
        /// TransitionContent.
        /// </summary>
        private AddTransitionContent _addTransitionContent;
        private TransitionContent _transitionContent;

        public CacheTransitionResource(AddTransitionContent addTransitionContent)
        {
            _addTransitionContent = addTransitionContent;
        }
        public CacheTransitionResource(TransitionContent transitionContent)
        {
            _transitionContent = transitionContent;
        }

        public void Repair()
        {
            RepairClipContent();
            RepairRawModel();
        }

        private void RepairClipContent()
        {
            // The same source is chosen as in the raw-model pass, so properties and raw model
            // always come from one transition object. The keys are copied before the loop so each
            // value can be written back as a string.
            var data = _addTransitionContent != null ? _addTransitionContent.Property : _transitionContent.Property;
            foreach (var key in data.Keys.ToArray())
            {
                string path = data[key].ToString();
                data[key] = ClipContentHelper.ReplaceCachePath(path);
            }
            // The cover image exists only on AddTransitionContent; a TransitionContent has no such
            // step.
            if (_addTransitionContent != null && _addTransitionContent.VideoTransition != null)
            {
                // 修复封面图
                var model = _addTransitionContent.VideoTransition;
                var resource = ClipContentHelper.ReplaceCachePath(ClipContentHelper.GetClipResource(model));
                ClipContentHelper.ReplaceClipResource(model, resource);
            }
        }


        private void RepairRawModel()
        {
            var RawModel = _addTransitionContent != null ? _addTransitionContent.RawModel : _transitionContent.RawModel;
            if (RawModel != null)
            {
                if (ClipContentHelper.IsLocalCacheResource(RawModel))
                {
                    var effectJson = RawModel.EffectJson;
                    // A null EffectJson skips only the JSON values; the path fields are still
                    // rewritten.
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
                }
            }
        }
    }
}
