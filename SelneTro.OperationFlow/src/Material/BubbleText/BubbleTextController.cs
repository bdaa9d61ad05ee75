/*
 * Loads the caption material set from the elements service once, in the background, sorts it by
 * SortIndex and reports categories or items through the callback given to the constructor.
 * LoadCategory reports the category list. LoadCategoryItems clears the search and reports items
 * under a category, and Search keeps the current category and narrows by display name. All three
 * await the shared load, and the two item paths rebuild _lstQueryBaseMaterial from LstSysMaterial
 * before notifying.
 */
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.Material.BubbleText
{
    public class BubbleTextController : MaterialController
    {
        private string _searchContent;

        /// <summary>
        /// Receives every result; the two item entry points are async void, so callers learn of
        /// results only through this callback.
        /// </summary>
        private Action<MaterialEventEntity> _materialEvent;
        /// <summary>
        /// Working list after search filtering; category filtering is applied on top of it when
        /// notifying.
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();
        private Task _loadSysTask;
        public BubbleTextController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = Models.Model.ResourceUpdateModels.ResourceTypes.Caption;
            CategoryType = Models.OperationFlow.MaterialCategoryType.Bubble;
        }

        private async Task LoadSysMaterial()
        {
            // Loads once: a later caller awaits the same background load instead of returning
            // before data arrives, and a failed load is never retried.
            if (_loadSysTask != null)
            {
                await _loadSysTask;
                return;
            }
            // A category list already set with no load task here is taken as loaded, so nothing is
            // fetched.
            if (LstSysCategory != null)
            {
                return;
            }

            // Empty lists are assigned before the load, so a failed load leaves them empty rather
            // than null.
            LstSysCategory = new List<Models.Interfaces.ICategory>();
            LstSysMaterial = new List<MaterialModel>();

            _logger?.Log(LogFactory.LogType.Normal, "start execute BubbleText load data.");
            _loadSysTask = Task.Run(() =>
             {
                 try
                 {
                     var tuple = _elementsService.LoadMaterials(ResourceType);
                     LstSysCategory = tuple.Item1;
                     LstSysMaterial.AddRange(tuple.Item2);
                     // OrderBy is stable: SortIndex values 3, 1, 3 become 1, 3, 3, with the two 3s
                     // in service order. The result is a new list instance.
                     LstSysMaterial = LstSysMaterial.OrderBy(t => t.SortIndex).ToList();
                     _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                     _logger?.Log(LogFactory.LogType.Normal, "execute BubbleText load data complete.");
                 }
                 catch (Exception ex)
                 {
                     _logger.Log(LogFactory.LogType.Normal, "execute BubbleText load data :" + ex.Message + ".");
                 }
             });
            await _loadSysTask;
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
            if (!string.IsNullOrWhiteSpace(_currentCategory))
            {
                // Substring match on the category path: "Round" matches "Bubble/Round/Small". With
                // no category the event carries _lstQueryBaseMaterial itself rather than a copy,
                // and the next FilterMaterial clears that same list.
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

        private void FilterMaterial()
        {
            _lstQueryBaseMaterial.Clear();
            // An empty search restores the full loaded list.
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
            _currentCategory = categoryName;
            // Picking a category drops any previous search text.
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }
        public override async void Search(string searchContent)
        {
            RecodeSearch();
            await LoadSysMaterial();
            // Search keeps _currentCategory, so results must match both the text and the current
            // category.
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }
    }
}
