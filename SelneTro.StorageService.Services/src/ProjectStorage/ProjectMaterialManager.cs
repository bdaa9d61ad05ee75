using System.Collections.Generic;
using System.Linq;

using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.ProjectManagementModel;

namespace SelneTro.StorageService.Services.ProjectStorage
{
    class ProjectMaterialManager
    {
        /// <summary>
        /// Removal runs in a fixed order: the library list, then the simple timeline, then the
        /// professional tracks, and re-timing comes last. Only matching materials from the passed
        /// list are removed, not the whole list.
        /// </summary>
        public void DeleteMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials)
        {
            // With a null list the project is not touched at all, and the main track is not
            // re-timed either.
            if (materials == null)
                return;

            // A material that meets both conditions is added twice. This does no harm, because
            // each removal is by ID and the second pass finds nothing left to remove.
            var list = new List<MaterialModel>();

            // StartsWith is case-sensitive here, so only lowercase scheme prefixes count as online
            // materials.
            var onlineMaterials = materials
                       .Where(material =>
                                  !string.IsNullOrEmpty(material.MaterialDownLoadUrl) &&
                                  (material.MaterialDownLoadUrl.StartsWith("http://") ||
                                   material.MaterialDownLoadUrl.StartsWith("https://"))
                             )
                       .ToList();
            list.AddRange(onlineMaterials);

            // Webvtt and SReport materials count only when they have no source file address. The
            // same types with an address are kept.
            var materialModels = materials.Where(
                            material =>
                            {
                                return (material._Type == MaterialType.Webvtt || 
                                        material._Type == MaterialType.SReport) 
                                       && string.IsNullOrEmpty(material.SourceFileAddress);
                            }
                         );
            // AddRange enumerates the lazy query at this point, before any removal changes the
            // project.
            list.AddRange(materialModels);

            //删除媒体库素材数据
            list.ForEach(t => projectModel.MaterialModelList.RemoveAll(s => s.ID == t.ID));

            //删除简易时间轴素材数据
            RemoveSimpleTrackMaterial(projectModel, list);

            //删除专业轨道素材
            RemoveMarkProfessionalTrackMaterial(projectModel, list);

            // This must run after every removal, because it closes the gaps the deleted segments
            // leave on the main track.
            OrderByMainTrackBeginTime(projectModel);
        }

        /// <summary>
        /// Only the first operation log is changed. Video effects, track segments, audio clips and
        /// transitions are each matched through their RawModel ID. Any collection that is null is
        /// skipped.
        /// </summary>
        private void RemoveSimpleTrackMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials)
        {
            var operationLog = projectModel?._OperationLogs?.FirstOrDefault();
            if (operationLog != null)
            {
                materials.ForEach(
                       t =>
                       {
                           if (operationLog._videos != null)
                           foreach (var video in operationLog._videos)
                           {
                               video.EffectIds?.RemoveAll(s => s.RawModel != null && s.RawModel.ID == t.ID);
                           }

                           if (operationLog.Tracks != null)
                           foreach (var track in operationLog.Tracks)
                           {
                               track.Segments?.RemoveAll(s => s.RawModel != null && s.RawModel.ID == t.ID);
                           }

                           // Audio entries are matched through ClipData.RawModel rather than a
                           // RawModel of their own.
                           operationLog._Audios?.RemoveAll(s => s.ClipData.RawModel != null && s.ClipData.RawModel.ID == t.ID);
                           operationLog._transitions?.RemoveAll(s => s.RawModel != null && s.RawModel.ID == t.ID);
                       }
                   );
            }
        }

        /// <summary>
        /// For professional mode, video track segments are removed when their content's RawModel or
        /// bubble material matches. Segments that remain have matching effect IDs removed. Audio
        /// track segments are matched only by RawModel.
        /// </summary>
        private void RemoveMarkProfessionalTrackMaterial(ProjectManagementModel projectModel, List<MaterialModel> materials)
        {
            if (projectModel?.ProfessionalTrack != null)
            {
                var professionalTrack = projectModel.ProfessionalTrack;
                materials.ForEach(
                       t =>
                       {
                           foreach (var track in professionalTrack.Tracks)
                           {
                               track.Segments?.RemoveAll(s => s.Content.RawModel != null && s.Content.RawModel.ID == t.ID);
                               // A second pass catches clip segments that reference the material
                               // only as a bubble.
                               track.Segments?.RemoveAll(s =>
                               {
                                   var content = s.Content as AddClipContent;
                                   return content != null && content.BubbleMaterial != null && content.BubbleMaterial.ID == t.ID;
                               });
                               // Segments that survive can still hold the material as an effect,
                               // so their effect lists are pruned too.
                               if (track.Segments != null)
                               {
                                   foreach (var segment in track.Segments)
                                   {
                                       var content = segment.Content as AddClipContent;
                                       if (content != null)
                                       {
                                           content.EffectIds?.RemoveAll(s => s.RawModel != null && s.RawModel.ID == t.ID);
                                       }
                                   }
                               }
                           }

                           foreach (var track in professionalTrack.AudioTracks)
                           {
                               track.Segments?.RemoveAll(s => s.Content.RawModel != null && s.Content.RawModel.ID == t.ID);
                           }
                       });
            }
        }

        /// <summary>
        /// Packs segments on the track with ID "Track1" back to back from time 0, keeping each
        /// duration and leaving a gap of 1 between segments. For example, segments 10–30 and 50–60
        /// become 0–20 and 21–31. Segments whose RawModel type is Track keep their times and do not
        /// advance the running start. Segments with a null RawModel are re-timed like any other.
        /// </summary>
        private void OrderByMainTrackBeginTime(ProjectManagementModel projectModel)
        {
            if (projectModel?.ProfessionalTrack != null)
            {
                // If no track has the ID "Track1", nothing is re-timed.
                var mainTrack = projectModel.ProfessionalTrack.Tracks.FirstOrDefault(t => t.ID == "Track1");
                if (mainTrack != null)
                {
                    int beginTime = 0;
                    for (int i = 0; i < mainTrack.Segments.Count; i++)
                    {
                        var segment = mainTrack.Segments[i];
                        if (segment.Content.RawModel?._Type != MaterialType.Track)
                        {
                            var duration = segment.Content.EndTime - segment.Content.BeginTime;
                            segment.Content.BeginTime = beginTime;
                            segment.Content.EndTime = beginTime + duration;
                            beginTime = segment.Content.EndTime + 1;
                        }
                    }
                }
            }
        }
    }
}
