/*
 * Serves audio sound effects to a material panel. The first request loads categories and materials
 * from the elements service on a background task, and every later request reuses those lists.
 * LoadCategory reports the categories. LoadCategoryItems and Search store a category or search
 * text, rebuild the query list from the full material list in FilterMaterial, and report it
 * through NotifyCategoryItems. The callback is the only way results come back, because
 * LoadCategoryItems and Search are async void and cannot be awaited.
 */
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.Material.Audio
{
    /// <summary>
    /// Lists audio resources as sound effects, by category or by display-name search, reporting
    /// each result through the constructor's callback.
    /// </summary>
    public class AudioController : MaterialController
    {
        private string _categoryName;

        /// <summary>
        /// Whitespace-only search text passes FilterMaterial's empty check and goes through
        /// SearchRule, yet NotifyCategoryItems treats it as no search and applies the category
        /// filter.
        /// </summary>
        private string _searchContent;
        private Action<MaterialEventEntity> _materialEvent;
        /// <summary>
        /// Working list that FilterMaterial rebuilds from LstSysMaterial; NotifyCategoryItems hands
        /// it, or a filtered copy of it, to the callback.
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();
        /// <summary>
        /// Set only by the first load, so later callers await that same task instead of returning
        /// before the lists are filled.
        /// </summary>
        private Task _loadTask;
        public AudioController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = Models.Model.ResourceUpdateModels.ResourceTypes.Audio;
            CategoryType = Models.OperationFlow.MaterialCategoryType.Effect;
        }
        /// <summary>
        /// Loads once per controller; the non-null category list guards re-entry, so a failed load
        /// leaves empty lists for the rest of its life.
        /// </summary>
        private async Task LoadSysMaterial()
        {
            if (LstSysCategory != null)
            {
                if (_loadTask != null)
                {
                    await _loadTask;
                }
                return;
            }

            // Both lists are created before the task starts, so a second caller sees a non-null
            // category list and waits on _loadTask instead of loading again.
            LstSysCategory = new List<Models.Interfaces.ICategory>();
            LstSysMaterial = new List<MaterialModel>();

            _logger?.Log(LogFactory.LogType.Normal, "start execute audio load data.");
            _loadTask = Task.Run(() =>
            {
                try
                {
                    var tuple = _elementsService.LoadMaterials(ResourceType);
                    // The category list is replaced by the service's list, while materials are
                    // appended to the list created above.
                    LstSysCategory = tuple.Item1;
                    LstSysMaterial.AddRange(tuple.Item2);

                    _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                    _logger?.Log(LogFactory.LogType.Normal, "execute audio load data complete.");
                }
                catch (Exception ex)
                {
                    _logger.Log(LogFactory.LogType.Normal, "execute audio load data :" + ex.Message + ".");
                }
            });
            await _loadTask;
        }

        private void NotifyCategory()
        {
            MaterialEventEntity eventArgs = new MaterialEventEntity
            {
                Status = MaterialEventType.Category,
                Categories = LstSysCategory,
                Type = CategoryType
            };
            _materialEvent?.Invoke(eventArgs);
        }
        private void NotifyCategoryItems()
        {
            List<MaterialModel> materials = _lstQueryBaseMaterial;
            // The category filter applies only while no search text is set, so a search spans all
            // categories even after one was chosen.
            if (!string.IsNullOrWhiteSpace(_categoryName)
                && string.IsNullOrWhiteSpace(_searchContent))
            {
                // IndexOf here is case-sensitive, so a category "Rain" matches the path
                // "Weather/Rain/Heavy" but not "weather/rain".
                materials = materials.FindAll(t => t.CategoryPathName.IndexOf(_categoryName ?? "") >= 0);
            }

            MaterialEventEntity eventArgs = new MaterialEventEntity
            {
                Status = MaterialEventType.CategoryItem,
                CategoryName = _categoryName,
                Categories = LstSysCategory,
                Materials = materials,
                Type = CategoryType
            };
            _materialEvent?.Invoke(eventArgs);
        }
        private void FilterMaterial()
        {
            _lstQueryBaseMaterial.Clear();
            if (!string.IsNullOrEmpty(_searchContent))
            {
                var result = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(result);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(LstSysMaterial);
            }
        }
        public override async Task LoadCategory()
        {
            await LoadSysMaterial();
            NotifyCategory();
        }

        public override async void LoadCategoryItems(string categoryName)
        {
            await LoadSysMaterial();

            // The category is kept in this class's own field, so the next search still reports it
            // as the category name.
            _categoryName = categoryName;
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }

        public override async void Search(string searchContent)
        {
            RecodeSearch();
            await LoadSysMaterial();
            // The search text is set only after loading finishes, and the stored category is kept,
            // so clearing the search with empty text lists that category again.
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }
    }
}
