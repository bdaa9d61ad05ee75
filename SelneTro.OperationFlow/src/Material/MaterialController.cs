/*
 * Loads the online material-type list, and provides the shared base for material panels that
 * filters by search text, downloads materials in batches and keeps duplicate list entries in step
 * after a download. MultipleDownloadAsync splits the requested items into groups.
 * BatchDownloadAsync starts one DownLoadAsync for each item that is not yet downloaded or in
 * progress, then waits for the whole group. Each download reports progress through the single
 * callback set with SetDownLoadProgressUpdate, and a finished download is resolved by
 * ResolveMaterialResource, which also updates other LstSysMaterial entries with the same ID.
 * Services are taken from Application.Current when a controller is built, so the application must
 * be running first.
 */
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager;
using SelneTro.ElementsManager.ITF;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Material;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.OperationFlow.Material
{
    /// <summary>
    /// Fetches the list of online material types for the running client version.
    /// </summary>
    public class OnlineMaterialTypeController
    {
        ILog _logger = null;
        public OnlineMaterialTypeController()
        {
            _logger = Application.Current.GetService<ILog>();
        }

        public List<OnlineMaterialType> LoadOnlineMaterialType()
        {
            // The service URL is stored in the exe config under onlineCatesConfig and passed
            // through FTPUtl.DesDecrypt before use; if the key is missing, the indexer returns
            // null and the .Value access throws.
            string url = FTPUtl.DesDecrypt(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["onlineCatesConfig"].Value);
            // new Version throws if the entry assembly's ProductVersion is not in numeric dotted
            // form.
            var version = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion);
            string currentClientVersions = $"{version.Major}.{version.Minor}.{version.Build}";
            var result = new OnlineMaterialTypeService(_logger).LoadOnlineMaterialType(url, currentClientVersions);
            // Reading Result blocks the calling thread until the service call finishes.
            return result.Result;
        }

    }

    /// <summary>
    /// 所有首页素材展示控制器的父类
    /// </summary>
    public class MaterialController : IDisposable
    {
        #region fields
        protected ILog _logger = null;
        protected IElementsService _elementsService = null;
        protected IWebService _webService = null;
        protected IGAService _gAService = null;
        /// <summary>
        /// ResolveMaterialResource and LoadMaterialResource look up entries here by ID, and both
        /// skip their list update while this is null.
        /// </summary>
        private List<MaterialModel> _lstSysMaterial;
        private List<ICategory> _lstSysCategory;
        /// <summary>
        /// Only one progress callback is kept; each call to SetDownLoadProgressUpdate replaces the
        /// previous one.
        /// </summary>
        private Action<DownloadEventHandleModel> downLoadProgressUpdate;
        #endregion

        protected List<MaterialModel> LstSysMaterial
        {
            get { return _lstSysMaterial; }
            set { _lstSysMaterial = value; }
        }

        protected List<ICategory> LstSysCategory
        {
            get { return _lstSysCategory; }
            set { _lstSysCategory = value; }
        }

        /// <summary>
        /// Starts as "All"; subclasses may change it.
        /// </summary>
        protected string _currentCategory = "All";

        /// <summary>
        /// constructor
        /// </summary>
        public MaterialController()
        {
            // All three services are resolved from the running WPF application, so the constructor
            // needs Application.Current; the web service is created for each controller with the
            // same logger.
            _logger = Application.Current.GetService<ILog>();
            _elementsService = Application.Current.GetService<IElementsService>();
            _gAService = Application.Current.GetService<IGAService>();
            _webService = new HttpWebService(_logger);
        }

        #region property

        /// <summary>
        /// 素材资源类型
        /// </summary>
        public ResourceTypes ResourceType { get; protected set; }

        /// <summary>
        /// 类目类型
        /// </summary>
        public MaterialCategoryType CategoryType { get; protected set; }

        #endregion

        #region Function
        protected void RecodeSearch()
        {
            // Both Recode methods skip silently when no analytics service was registered.
            _gAService?.RecordBehavior(new MaterialSearch());
        }
        protected void RecodeSort(string sortByName)
        {
            _gAService?.RecordBehavior(new MaterialSort(sortByName));
        }
        /// <summary>
        /// set download progress update callBack
        /// </summary>
        /// <param name="action"></param>
        public void SetDownLoadProgressUpdate(Action<DownloadEventHandleModel> action)
        {
            downLoadProgressUpdate = action;
        }
        /// <summary>
        /// get download progress update callBack
        /// </summary>
        /// <returns></returns>
        public Action<DownloadEventHandleModel> GetDownLoadProgressUpdate()
        {
            return downLoadProgressUpdate;
        }
        /// <summary>
        /// 下载进度更新
        /// </summary>
        /// <param name="progressValue"></param>
        private void OnDownLoadProgressUpdate(MaterialModelProxy materialModel,int total, int progressValue)
        {
            // Progress events are dropped when no callback has been set.
            if (downLoadProgressUpdate == null)
            {
                return ;
            }
            //返回下载信息
            DownloadEventHandleModel downloadEventHandle =new DownloadEventHandleModel()
            {
                MaterialModel=materialModel.RealData,
                IsDownload=materialModel.IsDownload,
                IsDownloading=materialModel.IsDownloading,
                ProgressValue=progressValue,
                ResourceType=ResourceType,
            };
            // The callback receives the proxy's flags as they are at this moment, together with
            // the controller's ResourceType.
            downLoadProgressUpdate.Invoke(downloadEventHandle);
        }

        /// <summary>
        /// load category
        /// </summary>
        /// <returns></returns>
        public virtual async Task LoadCategory()
        {
            // The default does nothing and completes at once; subclasses override this and the
            // empty search and load methods below.
            await Task.FromResult(false);
        }

        /// <summary>
        /// search
        /// </summary>
        /// <param name="searchContent"></param>
        public virtual void Search(string searchContent)
        {

        }

        /// <summary>
        /// search
        /// </summary>
        /// <param name="searchContent"></param>
        /// <param name="sortField"></param>
        /// <param name="sortWay"></param>
        public virtual void Search(string searchContent, string sortField, string sortWay)
        {

        }

        public virtual void LoadCategoryItems(string categoryName)
        {

        }


        /// <summary>
        /// load category
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="sortField"></param>
        /// <param name="sortWay"></param>
        public virtual void LoadCategoryItems(string categoryName, string sortField, string sortWay)
        {

        }

        #endregion
        #region  批量下载
        /// <summary>
        /// 异步下载
        /// </summary>
        /// <param name="toDnldItems"></param>
        /// <returns></returns>
        public Task MultipleDownloadAsync(List<MaterialModelProxy> toDnldItems)
        {
            // An empty or null list returns null rather than a Task, so callers that await the
            // result must check it first.
            if (toDnldItems == null || toDnldItems.Count == 0)
            {
                return null;
            }
            int count = toDnldItems.Count;
            // A group is flushed when i reaches a positive multiple of 6 or the last index; with
            // 14 items the groups are indexes 0–6 (seven items), 7–12 (six) and 13 (one).
            int oneGroupItemsCount = 6;
            // The work runs on a pool thread and groups run one after another, so only one group
            // downloads at a time.
            return Task.Run(async () =>
            {
                List<MaterialModelProxy> batchs = new List<MaterialModelProxy>();
                for (int i = 0; i < count; i++)
                {
                    batchs.Add(toDnldItems[i]);
                    if (i > 0 && i % oneGroupItemsCount == 0 || i == count - 1)
                    {
                        await BatchDownloadAsync(batchs);
                        // The same list object is reused for the next group, so it is cleared only
                        // after the batch has been awaited.
                        batchs.Clear();
                    }
                }
            });
        }

        private async Task BatchDownloadAsync(List<MaterialModelProxy> toDnldItems)
        {
            var tasks = new List<Task>();
            for (int i = 0; i < toDnldItems.Count; i++)
            {
                var modelProxy = toDnldItems[i];
                // A proxy that appears twice is not started again while its first download is
                // running or after it succeeded.
                if (modelProxy.IsDownload || modelProxy.IsDownloading)
                {
                    continue;
                }
                tasks.Add(DownLoadAsync(modelProxy));
            }
            if (tasks.Count > 0)
            {
                // Task.WaitAll blocks this pool thread until every download in the group has
                // finished.
                Task.WaitAll(tasks.ToArray());
            }
            await Task.FromResult("");
        }

        private async Task DownLoadAsync(MaterialModelProxy modelProxy)
        {
            try
            {
                // The flag is set before the first await, so BatchDownloadAsync already sees it
                // when the same proxy comes up again in the same group.
                modelProxy.IsDownloading = true;
                bool downloadComplete = await _elementsService.DownLoadAsync(_webService, modelProxy.RealData,
                    (total, progress) =>
                    {
                        OnDownLoadProgressUpdate(modelProxy, total, progress);
                    });
                // The flag takes the service's result; false leaves the material undownloaded and
                // unresolved.
                modelProxy.IsDownload = downloadComplete;
                if (downloadComplete)
                {
                    ResolveMaterialResource(modelProxy.RealData);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the finally block still reports the final state.
                _logger.Log(LogFactory.LogType.Error, ex.Message);
            }
            finally
            {
                // Flags are settled before the last progress event, so the UI receives the final
                // state; a failed or thrown download leaves IsDownload false and so marks the
                // proxy as not found.
                modelProxy.IsDownloading = false;
                modelProxy.IsNotFound = !modelProxy.IsDownload;
                //在下载完成后，要通知UI相应的下载选择需要改变
                OnDownLoadProgressUpdate(modelProxy, 100, (int)modelProxy.DnldProgress);
            }
        }

        /// <summary>
        /// Resolves a downloaded material for this controller's ResourceType, and returns false
        /// when no elements service exists.
        /// </summary>
        public virtual bool ResolveMaterialResource(MaterialModel materialModel)
        {
            if (_elementsService == null)
            {
                return false;
            }
            var resolveResult= _elementsService.ResolveMaterialResource(materialModel, ResourceType);
            //先解析，然后只需要更新相应的下载状态
            if (resolveResult)
            {
                // On success, the same material listed under other category paths (same ID,
                // different CategoryPathName) is resolved too and gets the same IsDownload value.
                _lstSysMaterial?.Where(s => s.ID == materialModel.ID && s.CategoryPathName != materialModel.CategoryPathName).
                    ToList().ForEach(s =>
                {
                    _elementsService.ResolveMaterialResource(s, ResourceType);
                    s.IsDownload = materialModel.IsDownload;
                });
            }
            return resolveResult;
        }

        /// <summary>
        /// Applies a completed download reported elsewhere to every loaded entry with the matching
        /// ID, including entries under the same category path.
        /// </summary>
        public virtual void LoadMaterialResource(DownloadEventHandleModel downloadEvent)
        {
            var materialModel = downloadEvent.MaterialModel;
            //如果下载未完成，则不处理。
            if (!downloadEvent.DownloadComplete)
            {
                return;
            }
            _lstSysMaterial?.Where(s => s.ID == materialModel.ID)?.ToList().ForEach(s =>
            {
                _elementsService.ResolveMaterialResource(s, ResourceType);
                s.IsDownload = materialModel.IsDownload;
            });
        }

        /// <summary>
        /// /Search
        /// </summary>
        /// <param name="item"></param>
        /// <param name="searchContent"></param>
        /// <returns></returns>
        protected bool SearchRule(string item, string searchContent)
        {
            // Empty search text matches every item, while an empty item matches no non-empty
            // search.
            if (string.IsNullOrEmpty(searchContent))
            {
                return true;
            }
            if (string.IsNullOrEmpty(item))
            {
                return false;
            }
            // Matching is a lower-cased substring test, e.g. "Fire" matches "Campfire".
            return item.ToLower().Contains(searchContent.ToLower());
        }

        #endregion

        #region MyRegion

        public void Dispose()
        {

        }

        #endregion
    }
}
