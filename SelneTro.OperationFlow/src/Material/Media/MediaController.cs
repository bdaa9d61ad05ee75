/*
 * Manages the media library, built from user-imported files: a tool-import list loaded from and
 * saved to the media service, and a project-import list handed in by RestExtMaterial and grown by
 * ImportMaterial. FilterMaterial merges the project imports with the system list into a query list
 * filtered by search text. SetCategoryCount derives per-category counts from that list, and
 * NotifyCategoryItems picks a category's items, orders them via SortMaterial and raises a
 * MaterialEventEntity through the constructor's callback. Selection changes are reported as
 * separate events, and SaveMaterial writes both import lists back, deduplicated by source path.
 */
using SelneTro.Bll;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.OperationFlow.Material.Media
{
    /// <summary>
    /// 媒体库操作类
    /// </summary>
    public class MediaController : MaterialController
    {
        /// <summary>
        /// service
        /// </summary>
        private IMediaService _mediaService;

        /// <summary>
        /// 通知事件
        /// </summary>
        private Action<MaterialEventEntity> _materialEvent;

        /// <summary>
        /// 导入数据
        /// </summary>
        private List<MaterialModel> _lstImportMaterial;

        /// <summary>
        /// 项目导入的数据
        /// </summary>
        private List<MaterialModel> _lstProjectImport;


        /// <summary>
        /// 基准数据
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial;
        /// <summary>
        /// Search text; empty or null disables name filtering in FilterMaterial and makes
        /// ImportMaterial report every added item as visible.
        /// </summary>
        private string _searchContent;
        /// <summary>
        /// Sort key and direction from the caller; SortMaterial compares them with "Name",
        /// "CategoryName", "CreateTime", "Ascending" and "Descending".
        /// </summary>
        private string _sortField;
        private string _sortWay;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MediaController(Action<MaterialEventEntity> materialEvent)
        {
            _lstQueryBaseMaterial = new List<MaterialModel>();
            _lstImportMaterial = new List<MaterialModel>();
            _lstProjectImport = new List<MaterialModel>();
            _mediaService = ApplicationServiceExtensions.GetService<IMediaService>(Application.Current);
            _materialEvent = materialEvent;

            ResourceType = ResourceTypes.Media;
            CategoryType = MaterialCategoryType.MediaCategory;
        }

        /// <summary>
        /// 退出时素材存储
        /// </summary>
        public void SaveMaterial(List<MaterialModel> materials)
        {
            _mediaService.Clear();
            // The list passed in is replaced by a new one, so the saved set comes only from the
            // tool and project imports, after the service has been cleared.
            materials = new List<MaterialModel>();
            // Tool imports go first, so for a shared SourceFileAddress the first entry not marked
            // IsNotFound is kept; e.g. a.png in both lists, both found, saves only the tool copy.
            // Entries marked IsNotFound are dropped.
            foreach (var item in _lstImportMaterial) //导入的素材
            {
                if (!materials.Any(t => t.SourceFileAddress == item.SourceFileAddress))
                {
                    // A negative SortIndex, such as the -1 that ImportMaterial gives new items, is
                    // raised to 0 on the model itself before saving.
                    if (item.SortIndex < 0)
                        item.SortIndex = 0;
                    if (!item.IsNotFound)
                    {
                        materials.Add(item);
                    }
                }
            }

            foreach (var item in _lstProjectImport) //之前的项目导入的素材
            {
                if (!materials.Any(t => t.SourceFileAddress == item.SourceFileAddress))
                {
                    if (item.SortIndex < 0)
                        item.SortIndex = 0;
                    if (!item.IsNotFound)
                    {
                        materials.Add(item);
                    }
                }
            }

            _mediaService.SaveData(materials);
        }

        /// <summary>
        /// 加载导入信息
        /// </summary>
        private void LoadImportData()
        {
            _lstImportMaterial = _mediaService.LoadData();
            // A null load becomes an empty list so later Find and Remove calls on it need no null
            // check.
            if (_lstImportMaterial is null)
            {
                _lstImportMaterial = new List<MaterialModel>();
            }
        }

        /// <summary>
        /// 通知素材选择数量
        /// </summary>
        public void NotifyMaterialSelectCounter(MaterialModel materialModel, bool add)
        {
            MaterialEventEntity args = new MaterialEventEntity
            {
                Material = materialModel
            };
            // add true reports a selection of the given material, false an unselection.
            if (add)
                args.Status = MaterialEventType.MaterialSelect;
            else
                args.Status = MaterialEventType.MaterialUnSelect;
            _materialEvent?.Invoke(args);
        }

        /// <summary>
        /// 清除素材已选择状态
        /// </summary>
        public void ClearMaterialSelectCounter()
        {
            MaterialEventEntity args = new MaterialEventEntity
            {
                Status = MaterialEventType.ClearMaterialSelect
            };
            _materialEvent?.Invoke(args);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private async Task LoadSysMaterial()
        {
            // Runs once: after the category list is set, later calls return at once. System
            // materials start as an empty list, so the query list is built from project imports.
            if (LstSysCategory != null)
            {
                return;
            }
            LstSysCategory = _mediaService.GetMaterialCategorys();
            LstSysMaterial = new List<MaterialModel>();
            _lstQueryBaseMaterial.AddRange(LstSysMaterial);
        }

        /// <summary>
        /// 加载分类
        /// </summary>
        public override async Task LoadCategory()
        {
            // Refiltering first makes the counts set in NotifyCategory follow the current search
            // text.
            SetQueryBaseMaterial();
            NotifyCategory();
            await base.LoadCategory();
        }

        /// <summary>
        /// 通知分类
        /// </summary>
        private void NotifyCategory()
        {
            SetCategoryCount();
            MaterialEventEntity args = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategory,
                Categories = LstSysCategory,
                Type = CategoryType
            };
            _materialEvent?.Invoke(args);
        }

        /// <summary>
        /// 设置分类数量
        /// </summary>
        private void SetCategoryCount()
        {
            // The default category counts every non-system item in the query list; others count
            // exact Category matches. E.g. 3 non-system "Image" items and 2 system "Video" items
            // give default 3, "Image" 3, "Video" 2.
            LstSysCategory.ForEach(k =>
               {
                   if (k.Default)
                   {
                       k.Count = _lstQueryBaseMaterial.Where(t => !t.IsSystem).Count();
                   }
                   else
                   {
                       k.Count = _lstQueryBaseMaterial.Where(t => t.Category == k.CategoryName).Count();
                   }
               });
        }


        /// <summary>
        /// 加载分类信息
        /// </summary>
        public override async void LoadCategoryItems(string categoryName, string sortField, string sortWay)
        {
            // Sort settings are stored before the await so NotifyCategoryItems uses them once
            // loading is done.
            _sortField = sortField;
            _sortWay = sortWay;
            await LoadSysMaterial();
            _currentCategory = categoryName;
            SetQueryBaseMaterial();
            NotifyCategoryItems();
        }


        /// <summary>
        /// 通知加载分类信息
        /// </summary>
        private void NotifyCategoryItems()
        {
            // The "My Album" category (MediaType.My_Album) shows all non-system items
            // instead of filtering by Category.
            bool isMyAlbum = _currentCategory == MediaType.My_Album;
            List<MaterialModel> lstMaterials = new List<MaterialModel>();

            if (isMyAlbum)
            {
                lstMaterials = _lstQueryBaseMaterial.FindAll(t => isMyAlbum && !t.IsSystem);
            }
            else
            {
                // Other categories need an exact Category match.
                lstMaterials = _lstQueryBaseMaterial.FindAll(t => t.Category == _currentCategory);
            }

            // Items are ordered only after the category pick; the query list itself stays in
            // filter order.
            lstMaterials = SortMaterial(lstMaterials);

            MaterialEventEntity args = new MaterialEventEntity
            {
                Status = MaterialEventType.LoadCategoryItems,
                CategoryName = _currentCategory,
                Categories = LstSysCategory,
                Materials = lstMaterials,
                Type = CategoryType
            };
            _materialEvent?.Invoke(args);
        }

        /// <summary>
        /// 设置查询基础数据
        /// </summary>
        private void SetQueryBaseMaterial()
        {
            FilterMaterial();
        }

        /// <summary>
        /// 加载项目导入的素材
        /// </summary>
        public async Task RestExtMaterial(List<MaterialModel> materials)
        {
            // Clearing the search means the rebuilt query list holds every project import.
            _searchContent = "";
            await LoadSysMaterial();  //加载系统素材
            ClearMaterialSelectCounter();
            LoadImportData(); //加载工具导入素材
            // The old list is emptied first; when materials is null the project list stays empty.
            _lstProjectImport.Clear();
            if (materials != null)
            {
                foreach (var item in materials)
                {
                    item.SortIndex = 0;
                }
                // The caller's list is kept by reference, so later ImportMaterial and
                // DeleteMaterial calls change it too; every item's SortIndex was just reset to 0.
                _lstProjectImport = materials; //项目导入素材
            }
            // Refilters and raises the category event with fresh counts.
            LoadCategory();
        }

        /// <summary>
        /// 过滤素材
        /// </summary>
        /// <param name="files">带路径文件名称</param>
        public FilterImportMaterialEntity FilterImportMaterial(List<string> files)
        {
            FilterImportMaterialEntity filter = new FilterImportMaterialEntity();
            // Each path is looked up by exact SourceFileAddress in both lists independently, so a
            // file can be reported as a tool import, a project import, both or neither; only the
            // first match in each list is taken.
            foreach (var file in files)
            {
                var import = _lstImportMaterial.Find(t => t.SourceFileAddress == file);

                if (!(import is null))
                {
                    filter.ImportMaterials.Add(import);
                }
                var project = _lstProjectImport.Find(t => t.SourceFileAddress == file);
                if (!(project is null))
                {
                    filter.ProjectMaterials.Add(project);
                }
            }
            return filter;
        }

        /// <summary>
        /// 导入素材到待处理区域
        /// </summary>
        public bool ImportMaterial(MaterialModel material)
        {
            if (material != null)
            {
                // A path already held as a found project item is refused; if the existing entry is
                // IsNotFound, the material is added alongside it.
                if (_lstProjectImport.Any(t => t.SourceFileAddress == material.SourceFileAddress && !t.IsNotFound))
                {
                    return false;
                }
                // -1 places the new item ahead of index-0 items under ascending SortIndex order.
                material.SortIndex = -1;
                _lstProjectImport.Add(material);

                // True means added and visible under the current search; an added item whose
                // DisplayName fails SearchRule still returns false, as does a refused or null one.
                if (string.IsNullOrEmpty(_searchContent) || SearchRule(material.DisplayName, _searchContent))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 删除素材
        /// </summary>
        public bool DeleteMaterial(List<MaterialModel> materials)
        {
            if (materials != null)
            {
                foreach (var item in materials)
                {
                    // System items are never deleted; others are removed from each of the three
                    // lists where present, and image items also lose their thumbnail file. The
                    // result is true in every case.
                    if (!item.IsSystem)
                    {
                        if (item._Type == MaterialType.Image)
                        {
                            ImageSourceUtil.DeleteThumImagePathFile(item.ThumImagePath);
                        }
                        _lstProjectImport.Remove(item);
                        _lstImportMaterial.Remove(item);
                        _lstQueryBaseMaterial.Remove(item);
                    }

                }
            }
            return true;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="searchContent">搜索内容</param>
        public override async void Search(string searchContent, string sortField, string sortWay)
        {
            RecodeSearch();
            _sortField = sortField;
            _sortWay = sortWay;
            await LoadSysMaterial();
            _searchContent = searchContent;
            SetQueryBaseMaterial();
            // Counts are recomputed because they derive from the newly filtered query list.
            SetCategoryCount();
            NotifyCategoryItems();
        }

        /// <summary>
        /// 素材排序
        /// </summary>
        /// <param name="sortField">排序字段</param>
        /// <param name="sortWay">排序方式</param>
        public async void Sort(string sortField, string sortWay)
        {
            _sortField = sortField;
            _sortWay = sortWay;
            RecodeSort(_sortField);
            // Only re-sorts and re-notifies from the current query list without refiltering; the
            // callback then runs on a thread-pool thread.
            await Task.Run(NotifyCategoryItems);
        }

        /// <summary>
        /// 过滤素材
        /// </summary>
        private void FilterMaterial()
        {
            // Project imports come before system materials, and tool imports are not included.
            // Every item's IsSelected is reset, so any filter clears selection.
            List<MaterialModel> lstAll = new List<MaterialModel>();
            lstAll.AddRange(_lstProjectImport);
            lstAll.AddRange(LstSysMaterial);
            lstAll.ForEach(material =>
            {
                material.IsSelected = false;
            });

            _lstQueryBaseMaterial.Clear();
            if (!string.IsNullOrEmpty(_searchContent))
            {
                IEnumerable<MaterialModel> where = lstAll.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(where);
                return;
            }
            _lstQueryBaseMaterial.AddRange(lstAll);
        }

        /// <summary>
        /// 获取所有素材
        /// </summary>
        /// <returns>素材集合</returns>
        public List<MaterialModel> GetAllMediaExtMaterial()
        {
            // A new list holding the project-import items, so callers can change its membership
            // without touching the controller's list.
            List<MaterialModel> materials = new List<MaterialModel>();
            materials.AddRange(_lstProjectImport);
            return materials;
        }

        private List<MaterialModel> SortMaterial(List<MaterialModel> materials)
        {
            // Name and CreateTime hand off to their own sorts; CategoryName orders by Category,
            // descending only for "Descending". Any other or empty field falls through to
            // SortIndex order, and a sort way other than "Ascending" or "Descending" returns the
            // list unchanged.
            if (!string.IsNullOrEmpty(_sortField))
            {
                IEnumerable < MaterialModel> lst = null;

                if (_sortField == "Name")
                {//按文件名排序
                    return SortByFileName(materials);
                }
                else if (_sortField == "CategoryName")
                {
                    if (_sortWay == "Descending")
                    {
                        lst = materials.OrderByDescending(t => t.Category);
                    }
                    else
                    {
                        lst = materials.OrderBy(t => t.Category);
                    }
                }
                else if (_sortField == "CreateTime")
                {//按文件创建时间排序
                    return SortByFileDateName(materials);
                }

                if (lst != null)
                {
                    return lst.ToList();
                }

            }
            if (_sortWay == "Ascending")
            {
                return materials.OrderBy(t => t.SortIndex).ToList();
            }
            else if (_sortWay == "Descending")
            {
                return materials.OrderByDescending(t => t.SortIndex).ToList();
            }

            return materials;
        }
        /// <summary>
        /// 以文件名称排序
        /// </summary>
        private List<MaterialModel> SortByFileName(List<MaterialModel> materials)
        {
            // Any sort way but "Descending" sorts ascending. The list is sorted in place; here it
            // is always a fresh FindAll result.
            var type = SortByType.Ascending;
            if (_sortWay == "Descending")
            {
                type = SortByType.Descending;
            }
            FileNameSort<MaterialModel> fileSort = new FileNameSort<MaterialModel>(type, (sortType, item) =>
            {
                return item.FileName;
            });
            materials.Sort(fileSort);
            return materials;
        }

        private List<MaterialModel> SortByFileDateName(List<MaterialModel> materials)
        {
            // Creation time is the main key and file name, through FileNameComparer, breaks ties;
            // "Descending" reverses both keys.
            var lst = materials.OrderBy(t => t.FileCreateTime).ThenBy(t => t.FileName, new FileNameComparer());
            if (_sortWay == "Descending")
            {
                lst = materials.OrderByDescending(t => t.FileCreateTime).ThenByDescending(t => t.FileName, new FileNameComparer());
            }
            return lst.ToList();
        }
    }

}
