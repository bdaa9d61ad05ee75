/*
 * Finds the materials of a project whose source files are missing. Mark first refreshes the import
 * list through ProjectImportListMark and collects the flagged entries. It then walks the first
 * operation log's clips, effects, segments and transitions, and the professional track's video and
 * audio segments. Each referenced material is rechecked by the marker chosen for its type and
 * appended to one shared result list, but only when it is flagged and its ID is not already
 * present. All helpers fill that list in place, and Mark returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.ProjectManagementModel;
using DependencyInjection = SelneTro.DependencyInjection.ApplicationServiceExtensions;

namespace SelneTro.StorageService.Services.MaterialNotFound
{
    class MaterialNotFoundMark
    {
        private ILog _logger;

        public MaterialNotFoundMark()
        {
            _logger= DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(Application.Current);
        }

        /// <summary>
        /// Import-list entries are added by reference before the track walk, so a track reference
        /// with the same ID is rechecked but not added again. Example: the import list holds video
        /// A, whose file is gone, and a clip also references A's ID, so A appears once.
        /// </summary>
        public List< MaterialModel> Mark(ProjectManagementModel projectModel)
        {
            var notFoundMaterials = new List<MaterialModel>();
            // Must run before the loop below, because the loop only reads IsNotFound and relies on
            // this pass to refresh it for video, picture and audio entries.
            new ProjectImportListMark(projectModel.MaterialModelList).Mark();
            projectModel.MaterialModelList.ForEach(t =>
            {
                if (t.IsNotFound)
                {
                    notFoundMaterials.Add(t);
                }
            });

            // The track walk appends to the same list, deduplicating by ID through
            // MakeMaterialModelNotFound.
            MarkProjectTrackNotFound(projectModel, notFoundMaterials);

            return notFoundMaterials;
        }


        //标记即时视频和音频是否不存在
        private void MarkProjectTrackNotFound(ProjectManagementModel projectModel, List<MaterialModel> notFoundMaterials)
        {
            MarkSimpleTrackNotFound(projectModel, notFoundMaterials);
            MarkProfessionalTrackNotFound(projectModel, notFoundMaterials);
        }

        /// <summary>
        /// Only the first operation log is inspected; a null or empty log list skips the simple
        /// track entirely.
        /// </summary>
        private void MarkSimpleTrackNotFound(ProjectManagementModel projectModel, List<MaterialModel> notFoundMaterials)
        {
            var operationLog = projectModel._OperationLogs?.FirstOrDefault();
            if (operationLog != null)
            {
                MakeSimpleTrackVideoNotFound(operationLog, notFoundMaterials);
                MakeSimpleTrackAudioNotFound(operationLog, notFoundMaterials);
                MakeSimpleTrackTextAnimationNotFound(operationLog, notFoundMaterials);
                MakeSimpleTrackTransitionNotFound(operationLog, notFoundMaterials);

            }
        }

        /// <summary>
        /// Each clip's own material is checked first, then the RawModel of every entry in its
        /// EffectIds.
        /// </summary>
        private void MakeSimpleTrackVideoNotFound(OperationLog operationLog, List<MaterialModel> notFoundMaterials)
        {
            if (operationLog._videos != null)
            {
                foreach (var video in operationLog._videos)
                {
                    MakeMaterialModelNotFound(video.RawModel, notFoundMaterials);

                    foreach (var filter in video.EffectIds)
                    {
                        MakeMaterialModelNotFound(filter.RawModel, notFoundMaterials);
                    }
                }
            }
        }

        /// <summary>
        /// The material is read through each audio's ClipData.
        /// </summary>
        private void MakeSimpleTrackAudioNotFound(OperationLog operationLog, List<MaterialModel> notFoundMaterials)
        {
            if (operationLog._Audios != null)
            {
                foreach (var audio in operationLog._Audios)
                {
                    MakeMaterialModelNotFound(audio.ClipData.RawModel, notFoundMaterials);
                }
            }
        }

        /// <summary>
        /// Checks the RawModel of all segments in all tracks of the log, whatever their type; null
        /// RawModel values are dropped by MakeMaterialModelNotFound.
        /// </summary>
        private void MakeSimpleTrackTextAnimationNotFound(OperationLog operationLog, List<MaterialModel> notFoundMaterials)
        {
            if (operationLog.Tracks != null)
            {
                foreach (var track in operationLog.Tracks)
                {
                    foreach (var segment in track.Segments)
                    {
                        MakeMaterialModelNotFound(segment.RawModel, notFoundMaterials);
                    }
                }
            }
        }

        private void MakeSimpleTrackTransitionNotFound(OperationLog operationLog, List<MaterialModel> notFoundMaterials)
        {
            if (operationLog._transitions != null)
            {
                foreach (var transition in operationLog._transitions)
                {
                    MakeMaterialModelNotFound(transition.RawModel, notFoundMaterials);
                }
            }
        }

        /// <summary>
        /// Skipped entirely when ProfessionalTrack is null. For a video segment with
        /// AddClipContent, effects are checked only when the segment's own RawModel is non-null,
        /// while a bubble material is checked for any AddClipContent segment regardless of
        /// RawModel.
        /// </summary>
        private void MarkProfessionalTrackNotFound(ProjectManagementModel projectModel, List<MaterialModel> notFoundMaterials)
        {
            if (projectModel.ProfessionalTrack != null)
            {
                foreach (var track in projectModel.ProfessionalTrack.Tracks)
                {
                    foreach (var segment in track.Segments)
                    {
                        if (segment.Content.RawModel != null)
                        {
                            MakeMaterialModelNotFound(segment.Content.RawModel, notFoundMaterials);
                            if (segment.Type == MaterialType.Video)
                            {
                                var content = segment.Content as Models.JsonModels.AddClipContent;
                                if (content != null)
                                {
                                    foreach (var filter in content.EffectIds)
                                    {
                                        MakeMaterialModelNotFound(filter.RawModel, notFoundMaterials);
                                    }
                                }
                            }
                        }

                        if (segment.Content is Models.JsonModels.AddClipContent addClipContent)
                        {
                            if (addClipContent.BubbleMaterial != null)
                            {
                                MakeMaterialModelNotFound(addClipContent.BubbleMaterial, notFoundMaterials);
                            }
                        }
                    }
                }

                // Audio track segments are checked by their content's RawModel only; no effects or
                // bubbles are examined here.
                foreach (var track in projectModel.ProfessionalTrack.AudioTracks)
                {
                    foreach (var segment in track.Segments)
                    {
                        MakeMaterialModelNotFound(segment.Content.RawModel, notFoundMaterials);
                    }
                }
            }

        }

        /// <summary>
        /// Re-runs the existence check on the material itself, so IsNotFound reflects the disk at
        /// call time. A type with no case keeps its previous IsNotFound, but it is still collected
        /// if that flag is already set.
        /// </summary>
        private void MakeMaterialModelNotFound(MaterialModel material, List<MaterialModel> notFoundMaterials)
        {
            if (material == null)
                return;

            switch (material._Type)
            {
                case MaterialType.Video:
                    {
                        new ImportResource.ImportVideoMark(material).Mark();
                        break;
                    }
                case MaterialType.Audio:
                    {
                        new ImportResource.ImportAudioMark(material).Mark();
                        break;
                    }
                case MaterialType.Text:
                    {
                        new LocalCacheResource.CacheTextMark(material).Mark();
                        break;
                    }
                case MaterialType.Animation:
                    {
                        new LocalCacheResource.CacheAnimationMark(material).Mark();
                        break;
                    }
                case MaterialType.Filter:
                    {
                        new LocalCacheResource.CacheFilterMark(material).Mark();
                        break;
                    }
                case MaterialType.Effect:
                    {
                        new LocalCacheResource.CacheEffectMark(material).Mark();
                        break;
                    }
                case MaterialType.Motion:
                    {
                        new LocalCacheResource.CacheMotionMark(material).Mark();
                        break;
                    }
                case MaterialType.Transition:
                    {
                        new LocalCacheResource.CacheTransitionMark(material).Mark();
                        break;
                    }
                case MaterialType.BubbleText:
                {
                    new LocalCacheResource.CacheBubbleTextMark(material).Mark();
                    break;
                }

            }

            // Deduplicates by ID with a linear scan on each call, so the same material reached
            // through two clips is listed once.
            if (material.IsNotFound && notFoundMaterials.Exists(t => t.ID == material.ID) == false)
            {
                notFoundMaterials.Add(material);
            }
        }
    }
}
