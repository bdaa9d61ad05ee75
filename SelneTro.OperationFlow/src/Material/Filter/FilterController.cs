/*
 * Loads the element-type filter materials from the elements service once on a pool thread and
 * reports categories or items through the constructor's callback. Materials keep the order the
 * service returns. LoadCategory reports categories; LoadCategoryItems resets the search before
 * reporting a category's items; Search narrows by display name within the current category. Each
 * public entry point awaits the load first, and the item paths then rebuild _lstQueryBaseMaterial
 * from LstSysMaterial.
 */
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.Material.Filter
{
    public class FilterController : MaterialController
    {
        private Action<MaterialEventEntity> _materialEvent;

        /// <summary>
        /// Holds the search results, a subset of LstSysMaterial; the category filter is applied on
        /// each notification.
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();

        private string _searchContent;

        /// <summary>
        /// Set only by the first load; later calls await it.
        /// </summary>
        private Task _loadSysMaterialTask;

        public FilterController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = Models.Model.ResourceUpdateModels.ResourceTypes.Element;
            CategoryType = Models.OperationFlow.MaterialCategoryType.Filter;
        }

        /// <summary>
        /// Loads once: a non-null category list marks the load as started, so later calls wait for the
        /// first load and then return, even if it failed and left both lists empty.
        /// </summary>
        private async Task LoadSysMaterial()
        {
            if (LstSysCategory != null)
            {
                // Null when the category list was set without a load here, in which case the lists
                // are used as they are.
                if (_loadSysMaterialTask != null)
                    await _loadSysMaterialTask;
                return;
            }

            // These are set before the task starts, so a second call that arrives while the load
            // is running takes the early branch and awaits the task.
            LstSysCategory = new List<Models.Interfaces.ICategory>();
            LstSysMaterial = new List<MaterialModel>();
            _logger?.Log(LogFactory.LogType.Normal, "start execute filter load data.");
            _loadSysMaterialTask = Task.Run(() =>
           {
               try
               {
                   var tuple = _elementsService.LoadMaterials(ResourceType);
                   LstSysCategory = tuple.Item1;
                   LstSysMaterial.AddRange(tuple.Item2);
                   // No sort is applied; order is whatever LoadMaterials returns.
                   _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                   _logger?.Log(LogFactory.LogType.Normal, "execute filter load data complete.");
               }
               catch (Exception ex)
               {
                   // If LoadMaterials throws, both lists stay empty and the error is only logged.
                   _logger?.Log(LogFactory.LogType.Normal, "execute filter load data :" + ex.Message + ".");
               }
           });
            await _loadSysMaterialTask;
        }

        public override async Task LoadCategory()
        {
            await LoadSysMaterial();
            NotifyCategory();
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

        /// <summary>
        /// async void: the caller cannot await this or catch its exceptions; results arrive via
        /// _materialEvent.
        /// </summary>
        public override async void LoadCategoryItems(string categoryName)
        {
            await LoadSysMaterial();
            _currentCategory = categoryName;
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }

        private void NotifyCategoryItems()
        {
            List<MaterialModel> materials = _lstQueryBaseMaterial;
            if (!string.IsNullOrWhiteSpace(_currentCategory))
            {
                // Example: _currentCategory "Glow" keeps items whose path "Light/Glow" contains
                // it. A null or whitespace category keeps all search results, passed as the live
                // list.
                materials = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(_currentCategory ?? "") >= 0);
            }

            MaterialEventEntity eventArgs = new MaterialEventEntity
            {
                Status = MaterialEventType.CategoryItem,
                CategoryName = _currentCategory,
                Categories = LstSysCategory,
                Materials = materials,
                Type = CategoryType
            };
            _materialEvent?.Invoke(eventArgs);
        }
        public override async void Search(string searchContent)
        {
            // RecodeSearch runs before the load is awaited.
            RecodeSearch();
            await LoadSysMaterial();
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }

        private void FilterMaterial()
        {
            _lstQueryBaseMaterial.Clear();
            // An empty searchContent restores all loaded items.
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
    }
}
