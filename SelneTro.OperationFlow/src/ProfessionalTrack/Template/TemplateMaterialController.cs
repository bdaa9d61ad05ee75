/*
 * Serves a template's own materials to the material browser in two steps: a list of categories
 * with counts, then the items of one chosen category. SetMaterial must run first, since it fills
 * the video, image and audio lists every Load method reads; before that they are null and loading
 * throws. Results are not returned but pushed through the template callback as
 * UpdateMaterialCategory or UpdateMaterialCategoryItems events. The titles sent in the first step
 * are the same constants MergeMaterial compares in the second, so a title sent back as
 * categoryName selects its items.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    internal class TemplateMaterialController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _templateEvent;

        private List<MaterialModel> _videos;
        private List<MaterialModel> _images;
        private List<MaterialModel> _audios;

        /// <summary>
        /// These strings serve both as displayed category titles and as the names MergeMaterial
        /// compares with ordinal, case-sensitive equality.
        /// </summary>
        private const string MyAlbum = "My Album";
        private const string Videos = "Videos";
        private const string Pictures = "Pictures";
        private const string Audios = "Audios";

        public TemplateMaterialController(Func<ProfessionalTrackEventEntity, Task> templateEvent)
        {
            this._templateEvent = templateEvent;
        }

        public void SetMaterial(TemplateModel templateModel)
        {
            // Deferred query, re-run by each ToList below; InsertMedia entries whose Category is
            // neither Videos nor Pictures land in no list.
            var menteredMaterials = templateModel.VideoImageAudioMaterial.Where(t => t._Type == MaterialType.InsertMedia);
            this._videos = menteredMaterials
                .Where(t => t.Category == MediaType.Videos)
                .ToList();
            this._images = menteredMaterials
                .Where(t => t.Category == MediaType.Pictures)
                .ToList();

            // Audio takes InsertAudio and InsertSound entries whatever their Category.
            this._audios = templateModel.VideoImageAudioMaterial
                .Where(t => t._Type == MaterialType.InsertAudio || t._Type == MaterialType.InsertSound)
                .ToList();
        }

        public void LoadCategory(MaterialCategoryType categoryType)
        {
            // Category types other than Media and Audio leave this null, so nothing is sent.
            MaterialRootEntity materialEntity = null;
            if (categoryType == MaterialCategoryType.Media)
            {
                materialEntity = LoadMediaCategory();
            }
            else if (categoryType == MaterialCategoryType.Audio)
            {
                materialEntity = LoadAudioCategory();
            }
            if (materialEntity != null)
            {
                NotifyMaterialCategory(materialEntity);
            }
        }

        public void LoadCategoryItems(MaterialCategoryType categoryType, string categoryName)
        {
            MaterialCategoryItemEntity categoryEntity = null;
            // An unknown categoryName still yields an entity with an empty Materials list, and
            // that entity is sent.
            if (categoryType == MaterialCategoryType.Media)
            {
                categoryEntity = LoadMediaCategoryItems(categoryName);
            }
            else if (categoryType == MaterialCategoryType.Audio)
            {
                categoryEntity = LoadAudioCategoryItems(categoryName);
            }
            if (categoryEntity != null)
            {
                NotifyMaterialCategoryItems(categoryEntity);
            }
        }

        private MaterialRootEntity LoadMediaCategory()
        {
            // Categories uses a collection initializer without new, so the entries are added to
            // the list the MaterialRootEntity already holds.
            return new MaterialRootEntity
            {
                Type = MaterialCategoryType.Media,
                Categories =
                {
                    new MaterialCategoryEntity
                    {
                        // My Album counts both lists: 3 videos and 2 images give My Album 5,
                        // Videos 3 and Pictures 2.
                        Title = MyAlbum,
                        Count = this._videos.Count + this._images.Count
                    },
                    new MaterialCategoryEntity
                    {
                        Title = Videos,
                        Count = this._videos.Count
                    },
                    new MaterialCategoryEntity
                    {
                        Title = Pictures,
                        Count = this._images.Count
                    }
                }
            };
        }

        private MaterialRootEntity LoadAudioCategory()
        {
            return new MaterialRootEntity
            {
                Type = MaterialCategoryType.Audio,
                Categories =
                {
                    new MaterialCategoryEntity
                    {
                        Title = Audios,
                        Count = this._audios.Count
                    }
                }
            };
        }

        private MaterialCategoryItemEntity LoadMediaCategoryItems(string categoryName)
        {
            var resultEntity = new MaterialCategoryItemEntity
            {
                Type = MaterialCategoryType.Media,
                CategoryName = categoryName
            };
            var materials = MergeMaterial(categoryName);
            resultEntity.Materials.AddRange(materials);
            return resultEntity;
        }

        private MaterialCategoryItemEntity LoadAudioCategoryItems(string categoryName)
        {
            var resultEntity = new MaterialCategoryItemEntity
            {
                Type = MaterialCategoryType.Audio,
                CategoryName = categoryName
            };
            var materials = MergeMaterial(categoryName);
            resultEntity.Materials.AddRange(materials);
            return resultEntity;
        }

        private void NotifyMaterialCategory(MaterialRootEntity materialEntity)
        {
            // The callback's Task is not awaited, so the caller returns before the handler
            // finishes.
            _templateEvent?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.UpdateMaterialCategory,
                EventData = materialEntity
            });
        }

        /// <summary>
        /// Chooses by name alone, not by category type, so the Media and Audio item loaders differ
        /// only in the Type they stamp. My Album returns all videos followed by all images.
        /// </summary>
        private List<MaterialModel> MergeMaterial(string categoryName)
        {
            var results = new List<MaterialModel>();
            if (categoryName == MyAlbum || categoryName == Videos)
            {
                results.AddRange(this._videos);
            }
            if (categoryName == MyAlbum || categoryName == Pictures)
            {
                results.AddRange(this._images);
            }
            if (categoryName == Audios)
            {
                results.AddRange(this._audios);
            }
            return results;
        }

        private void NotifyMaterialCategoryItems(MaterialCategoryItemEntity categoryEntity)
        {
            _templateEvent?.Invoke(new ProfessionalTrackEventEntity
            {
                EventType = ProfessionalTrackEventType.UpdateMaterialCategoryItems,
                EventData = categoryEntity
            });
        }

        public List<AddClipContent> LoadTemplateMediaTextSegments()
        {
            // Reads the segments through a TemplateLogic created and disposed on each call; the
            // lists set by SetMaterial are not used.
            using (var logic = new TemplateLogic())
            {
                return logic.LoadTemplateMediaTextSegments();
            }
        }
    }
}
