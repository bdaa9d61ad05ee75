/*
 * Rewrites local cache paths across a project's clips, filter effects and transitions. Each list
 * is walked in turn, and each item is handed by its material type to a small repair object that
 * changes it in place. These repairs cover dynamic graphs, subtitles with their bubbles, audio,
 * filters, animation effects and transitions. GifGraph clips reuse the filter-effect dispatch for
 * the effects attached to them.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.Windows;
using SelneTro.DependencyInjection;

namespace SelneTro.StorageService.Services.ResourceRepair.LocalCacheResource
{
    /// <summary>
    /// 修复本地缓存资源
    /// </summary>
    internal class CacheResourceRepair
    {
        private readonly ILog _logger;

        public CacheResourceRepair()
        {
            _logger = Application.Current.GetService<ILog>();
        }
        
        /// <summary>
        /// 修复
        /// </summary>
        public void Repair(List<AddClipContent> clipContents, List<AddFilterContent> filterContents, List<TransitionContent> trans)
        {
            // Clips go first, then filter effects, then transitions. The clip and transition lists
            // are enumerated without a null check; only the filter list is guarded.
            RepairClipContent(clipContents);
            RepairFilterContent(filterContents);
            RepairTransition(trans);
        }

        /// <summary>
        /// 修复片段
        /// </summary>
        /// <param name="clipContents"></param>
        private void RepairClipContent(List<AddClipContent> clipContents)
        {
            foreach (var clipContent in clipContents)
            {
                var material = clipContent.RawModel;
                // A clip with no raw model has no type to dispatch on and is skipped.
                if (material != null)
                {
                    switch (material._Type)
                    {
                        // Image, filter and video clips get no cache repair here, the same as the
                        // default for any type not listed.
                        case MaterialType.Image:
                        case MaterialType.Filter:
                        case MaterialType.Video:
                            break;
                        case MaterialType.DynamicGraph:
                            {
                                // 动图
                                var animationFix = new CacheAnimationResource(clipContent);
                                animationFix.Repair();
                            }
                            break;
                        // A subtitle clip gets two passes on the same object: the text repair for
                        // its raw model and clip resource, then the bubble repair for its bubble
                        // material.
                        case MaterialType.Text:
                            {
                                // 字幕
                                var textFix = new CacheTextResource(clipContent);
                                textFix.Repair();

                                // 气泡
                                var bubbleFix = new CacheBubbleTextResource(clipContent);
                                bubbleFix.Repair();
                            }
                            break;
                        // GifGraph clips are not rewritten themselves. Their EffectIds list goes
                        // through the filter-effect dispatch, which returns early when that list
                        // is null.
                        case MaterialType.GifGraph:
                            // 魔法
                            RepairFilterContent(clipContent.EffectIds);
                            break;
                        // Both audio types share the same audio repair.
                        case MaterialType.AudioResource:
                        case MaterialType.LocalAudioGetBgms:
                            {
                                // 音频
                                var audioFix = new CacheAudioResource(clipContent);
                                audioFix.Repair();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 修复特效
        /// </summary>
        /// <param name="filterContents"></param>
        private void RepairFilterContent(List<AddFilterContent> filterContents)
        {
            // This guard applies both to the project's filter list and to a GifGraph clip's
            // EffectIds.
            if (filterContents == null)
            {
                return;
            }
            foreach (var effect in filterContents)
            {
                var material = effect.RawModel;
                if (material != null)
                {
                    // Only Filter and Animation materials are repaired. Effects of any other type,
                    // or effects without a raw model, pass through unchanged.
                    if (material._Type == MaterialType.Filter)
                    {
                        var filterFix = new CacheFilterResource(effect);
                        filterFix.Repair();
                    }
                    else if (material._Type == MaterialType.Animation)
                    {
                        var effectFix = new CacheEffectResource(effect);
                        effectFix.Repair();
                    }
                }
            }
        }

        /// <summary>
        /// 修复转场
        /// </summary>
        /// <param name="transitions"></param>
        private void RepairTransition(List<TransitionContent> transitions)
        {
            // Every transition is repaired without a type check, each through the
            // TransitionContent constructor of the transition repair.
            foreach (var transition in transitions)
            {
                var transitionFix = new CacheTransitionResource(transition);
                transitionFix.Repair();
            }
        }
    }
}
