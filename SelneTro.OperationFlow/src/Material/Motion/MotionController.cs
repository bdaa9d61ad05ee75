/*
 * Loads the motion materials and their categories once through the element service, then answers
 * requests for categories, for a category's items and for searches. Each answer is built from that
 * cached data and pushed to the callback given at construction. LoadCategory, LoadCategoryItems
 * and Search each await the shared load first, so they may be called in any order. FilterMaterial
 * rebuilds the query list from the cached materials and the current search text.
 * NotifyCategoryItems then narrows that list by the current category before sending it.
 */
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.Material.Motion
{
    public class MotionController : MaterialController
    {
        /// <summary>
        /// Receives every result event; when it is null, events are built but never delivered.
        /// </summary>
        Action<MaterialEventEntity> _materialEvent;

        public MotionController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;

            ResourceType = ResourceTypes.Motion;

            CategoryType = MaterialCategoryType.Motion;
        }

        /// <summary>
        /// The non-null category list marks the load as started. It is set before the await, so
        /// later calls wait for the running load and then return without loading again.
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

            // Both lists are created before the background load starts. If LoadMaterials throws,
            // the catch only logs, so both lists stay empty, and the non-null category list stops
            // later calls from loading again.
            LstSysCategory = new List<SelneTro.Models.Interfaces.ICategory>();
            LstSysMaterial = new List<MaterialModel>();

            _logger?.Log(LogType.Info, "start execute motion load data.");

            _loadTask = Task.Run(() =>
            {
                try
                {
                    var res = _elementsService.LoadMaterials(ResourceType);

                    LstSysCategory = res.Item1;

                    LstSysMaterial.AddRange(res.Item2);

                    // Seeds the query list so results exist even before FilterMaterial first runs.
                    _lstQueryBaseMaterial.AddRange(LstSysMaterial);

                    _logger?.Log(LogType.Info, "execute motion load data complete.");
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Info, "execute motion load data :" + ex.Message + ".");
                }
            });

            await _loadTask;
        }

        private Task _loadTask;

        public override async Task LoadCategory()
        {
            await LoadSysMaterial();

            NotifyCategory();
        }

        private void NotifyCategory()
        {
            var eventEntity = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategory,
                Categories = LstSysCategory,
                Type = CategoryType
            };

            _materialEvent?.Invoke(eventEntity);
        }

        /// <summary>
        /// As async void it cannot be awaited by callers, so the event raised at the end is the
        /// only sign that it has finished.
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
            // With a null or blank category, the event carries this query list itself rather than
            // a copy, and the next FilterMaterial clears and refills it.
            var lstMaterials = _lstQueryBaseMaterial;

            if (!string.IsNullOrWhiteSpace(_currentCategory))
            {
                // This is a case-sensitive substring test on the path. With _currentCategory
                // "Pop", a material whose CategoryPathName is "Pop/Bounce" is kept, as is any path
                // that contains "Pop" anywhere.
                lstMaterials = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(_currentCategory ?? "") >= 0);
            }

            var eventEntity = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategroyItem,
                CategoryName = _currentCategory,
                Categories = LstSysCategory,
                Materials = lstMaterials,
                Type = CategoryType
            };

            _materialEvent?.Invoke(eventEntity);
        }

        public override async void Search(string searchContent)
        {
            RecodeSearch();

            await LoadSysMaterial();

            _searchContent = searchContent;

            FilterMaterial();

            NotifyCategoryItems();
        }

        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();

        private string _searchContent;

        private void FilterMaterial()
        {
            // The list is rebuilt from the full LstSysMaterial each time, so a new search starts
            // from all materials, not from the last result.
            _lstQueryBaseMaterial.Clear();

            if (!String.IsNullOrEmpty(_searchContent))
            {
                var lstMaterial = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));

                _lstQueryBaseMaterial.AddRange(lstMaterial);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(LstSysMaterial);
            }
        }
    }
}
