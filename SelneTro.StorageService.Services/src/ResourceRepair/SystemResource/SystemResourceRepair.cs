/*
 * Routes every clip, filter and transition of a project to the repair class that matches its
 * material type, so that system-resource paths are rewritten in place. The public Repair goes
 * through clips, then top-level filters, then transitions. Clip handling picks a class by the raw
 * model's type. Video clips are not repaired themselves; only the filter and motion effects
 * attached to them are, and the same dispatch is applied to top-level filters. Transitions are
 * passed on without any type check.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 系统资源修正
    /// 文件是否存在以及userId在工程迁移中会发生变化
    /// </summary>
    class SystemResourceRepair
    {
        readonly ILog _logger;
        public SystemResourceRepair()
        {
            _logger = Application.Current.GetService<ILog>();
        }
        /// <summary>
        /// All three lists must be non-null, because foreach throws on a null list.
        /// </summary>
        public void Repair(List<AddClipContent> clipContents, List<AddFilterContent> filterContents, List<TransitionContent> trans)
        {
            Repair(clipContents);
            Repair(filterContents);
            Repair(trans);
        }

        private void Repair(List<AddClipContent> clipContents)
        {
            // Each entry must be non-null, because its RawModel is read before the
            // null-conditional check.
            foreach (var clipContent in clipContents)
            {
                // Clips without a raw model, and types not listed, are left unchanged.
                switch (clipContent.RawModel?._Type)
                {
                    // A video clip's own paths are not touched; only the effects attached to it
                    // are repaired.
                    case Models.MaterialType.VideoMaterialType:
                        RepairEffectIds(clipContent.EffectIds);
                        break;
                    // Background music and music files share the audio repair.
                    case Models.MaterialType.BackgroundMusicType:
                    case Models.MaterialType.MusicFileMaterialType:
                        new SystemAudioResource(clipContent).Repair();
                        break;
                    case Models.MaterialType.AnimationMaterialType:
                        new SystemAnimationResource(clipContent).Repair();
                        break;
                    case Models.MaterialType.TextMaterialType:
                        new SystemTextResource(clipContent).Repair();
                        break;
                    // Picture, music and recording clips are matched here but receive no repair.
                    case Models.MaterialType.PictureMaterialType:
                        break;
                    case Models.MaterialType.MusicMaterialType:
                        break;
                    case Models.MaterialType.RecordingMaterialType:
                        break;
                }
            }
        }

        /// <summary>
        /// A null list, null entries and entries without a raw model are skipped; only filter and
        /// motion effects are dispatched.
        /// </summary>
        private void RepairEffectIds(List<AddFilterContent> effectIds)
        {
            if (effectIds != null)
            {
                foreach (var effectId in effectIds)
                {
                    if (effectId != null && effectId.RawModel != null)
                    {
                        switch (effectId.RawModel._Type)
                        {
                            case Models.MaterialType.FilterType:
                                new SystemFilterResource(effectId).Repair();
                                break;
                            case Models.MaterialType.MotionType:
                                new SystemMotionResource(effectId).Repair();
                                break;
                        }
                    }
                }
            }
        }

        private void Repair(List<AddFilterContent> filterContents)
        {
            // Entries must be non-null; those without a raw model, or with another type, are
            // skipped.
            foreach (var filterContent in filterContents)
            {
                if (filterContent.RawModel != null)
                {
                    switch (filterContent.RawModel._Type)
                    {
                        case Models.MaterialType.FilterType:
                            new SystemFilterResource(filterContent).Repair();
                            break;
                        case Models.MaterialType.MotionType:
                            new SystemMotionResource(filterContent).Repair();
                            break;
                    }
                }
            }
        }

        private void Repair(List<TransitionContent> transitions)
        {
            // Every transition is handed to SystemTransitionResource, whatever its type.
            foreach (var transition in transitions)
            {
                new SystemTransitionResource(transition).Repair();
            }
        }
    }
}
