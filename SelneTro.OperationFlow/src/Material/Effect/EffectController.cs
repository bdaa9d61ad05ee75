/*
 * Manages the effect material catalogue: a single background load through the elements service
 * fills the inherited category and material lists, and later browse and search calls refilter that
 * data and report it to the constructor's callback as MaterialEventEntity events. LoadSysMaterial
 * guards the load so repeated or overlapping calls share one task. FilterMaterial applies the
 * search text to the full list, and NotifyCategoryItems then keeps only items whose
 * CategoryPathName contains the current category. Selecting a category resets the search text,
 * while searching leaves the category in place.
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

namespace SelneTro.OperationFlow.Material.Effect
{
    public class EffectController : MaterialController
    {
        /// <summary>
        /// Current search text; FilterMaterial skips name filtering when it is null or empty.
        /// </summary>
        string _searchContent;
        /// <summary>
        /// 通知事件
        /// </summary>
        private Action<MaterialEventEntity> _materialEvent;

        /// <summary>
        /// 特效作品基准数据
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial;

        /// <summary>
        /// 后台加载任务
        /// </summary>
        private Task _loadTask;

        /// <summary>
        /// 构造器
        /// </summary>
        public EffectController(Action<MaterialEventEntity> materialEvent)
        {
            _lstQueryBaseMaterial = new List<MaterialModel>();
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.Effect;
            CategoryType = MaterialCategoryType.EffectCategory;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private async Task LoadSysMaterial()
        {
            // Once the category list is set, the load has begun; awaiting the stored task makes a
            // concurrent caller wait for the data instead of reading half-filled lists.
            if (LstSysCategory != null)
            {
                if (_loadTask != null)
                {
                    await _loadTask;
                }
                return;
            }
            // Empty lists are assigned before the background load; a second caller waits for
            // the same load to finish before it uses them.
            LstSysCategory = new List<Models.Interfaces.ICategory>();
            LstSysMaterial = new List<MaterialModel>();
            _logger?.Log(LogFactory.LogType.Debug, $"start execute effect load data.");
            _loadTask = Task.Run(() =>
            {
                try
                {
                    var tuple = _elementsService.LoadMaterials(ResourceType);
                    LstSysCategory = tuple.Item1;
                    LstSysMaterial.AddRange(tuple.Item2);
                    // Seeding the query list here lets a notification sent before any filter show
                    // every material.
                    _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                    _logger?.Log(LogFactory.LogType.Debug, "execute effect load data complete.");
                }
                catch (Exception ex)
                {
                    // Failures are logged without rethrow; the awaited task still completes and
                    // the lists stay empty or partly filled.
                    _logger.Log(LogFactory.LogType.Debug, "execute effect load data :" + ex.Message + ".");
                }
            });
            await _loadTask;
        }

        /// <summary>
        /// Sends the category list with no materials; LoadCategory calls it after the load has
        /// finished.
        /// </summary>
        private void NotifyCategory()
        {

            MaterialEventEntity args = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategory,
                Categories = LstSysCategory,
                Type = CategoryType
            };
            _materialEvent?.Invoke(args);
        }

        /// <summary>
        /// 通知加载分类信息
        /// </summary>
        private void NotifyCategoryItems()
        {
            List<MaterialModel> lst = _lstQueryBaseMaterial;

            if (!string.IsNullOrWhiteSpace(_currentCategory))
            {
                // Substring match: category "Fire" keeps items whose CategoryPathName is
                // "Effects/Fire" or "Fireworks". A blank category sends the query list unchanged.
                lst = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(_currentCategory ?? "") >= 0);
            }

            MaterialEventEntity args = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategoryItems,
                CategoryName = _currentCategory,
                Categories = LstSysCategory,
                Materials = lst,
                Type = CategoryType
            };
            _materialEvent?.Invoke(args);
        }


        /// <summary>
        /// 过滤搜索
        /// </summary>
        private void FilterMaterial()
        {
            // Rebuilt in place from LstSysMaterial on each call; a non-empty search keeps only
            // items whose DisplayName passes SearchRule.
            _lstQueryBaseMaterial.Clear();
            if (!string.IsNullOrEmpty(_searchContent))
            {
                IEnumerable<MaterialModel> selMaterial = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(selMaterial);
                return;
            }
            _lstQueryBaseMaterial.AddRange(LstSysMaterial);
        }


        /// <summary>
        /// 加载分类
        /// </summary>
        public override async Task LoadCategory()
        {
            await LoadSysMaterial();
            NotifyCategory();
        }


        /// <summary>
        /// 加载分类信息
        /// </summary>
        public override async void LoadCategoryItems(string categoryName)
        {
            await LoadSysMaterial();
            _currentCategory = categoryName;
            // Clearing the search here means a category pick lists all its materials.
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public override async void Search(string searchContent)
        {
            RecodeSearch();
            await LoadSysMaterial();
            // The stored category is kept, so results stay limited to it.
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }
    }
}
