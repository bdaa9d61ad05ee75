/*
 * Walks every segment of every professional track. For each video clip, it makes sure the clip's
 * LUT filter and color filter from its attribute info also appear in its effect list, and tags
 * each added filter with a matching raw material type.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade {
    class FilterOrderUpgrade {
        public void Upgrade(ProjectManagementModel project) {
            foreach (var track in project.ProfessionalTrack.Tracks) {
                foreach (var segment in track.Segments) {
                    // This matches only AddClipContent whose RawModel is non-null and of type
                    // VIDEO; all other segments are left untouched.
                    if (segment.Content is AddClipContent {
                        RawModel: {
                            _Type: MaterialType.VIDEO
                        }
                    } videoClipContent) {
                        FixLu3d(videoClipContent);
                        FixColorFilter(videoClipContent);
                    }
                }
            }
        }

        private void FixLu3d(AddClipContent clipContent) {
            var lut3d = clipContent.AttributeInfo?.LutFilter;
            // The match is by ID, so a filter that is already listed is left alone and repeat runs
            // add nothing. A null AttributeInfo or a null filter also skips.
            if (lut3d != null &&
                !clipContent.EffectIds.Any(t => t.ID == lut3d.ID)) {
                // Any existing raw model is replaced by a new one that carries only the LUT3D
                // type.
                lut3d.RawModel = new MaterialModel {
                    _Type = MaterialType.LUT3D
                };
                clipContent.EffectIds.Add(lut3d);
            }
        }

        private void FixColorFilter(AddClipContent clipContent) {
            var colorFilter = clipContent.AttributeInfo?.FilterBsc;
            if (colorFilter != null &&
                !clipContent.EffectIds.Any(t => t.ID == colorFilter.ID)) {
                colorFilter.RawModel = new MaterialModel {
                    _Type = MaterialType.FILTER
                };
                clipContent.EffectIds.Add(colorFilter);
            }
        }
    }
}
