using System;
using System.Collections.Generic;
using System.Windows;
using SelneTro.Bridge;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;

namespace SelneTro.MaterialModule
{
    /// <summary>
    /// The material library's calls to the back end (003 Material/* controllers).
    /// </summary>
    internal static class ApiClient
    {
        #region 素材库

        /// <summary>
        /// One callback for every material controller; each event names its controller in Type.
        /// The callback runs on the UI thread.
        /// </summary>
        public static void SetMaterialEvent(Action<MaterialEventEntity> materialEvent)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.SetMaterialEvent",
                Data = new SetMaterialEventEntity
                {
                    MaterialEvent = item => Application.Current?.Dispatcher.BeginInvoke(new Action(() => materialEvent(item)))
                }
            });
        }

        public static void LoadCategory(MaterialCategoryType categoryType)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.LoadCategory",
                Data = new LoadCategoryEntity { Type = categoryType }
            });
        }

        public static void LoadCategoryItems(MaterialCategoryType categoryType, string categoryName)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.LoadCategoryItems",
                Data = new LoadCategoryItemsEntity { Type = categoryType, CategoryName = categoryName, SortField = "", SortWay = "" }
            });
        }

        public static void Download(ResourceTypes type, List<MaterialModelProxy> dnldItems)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.Download",
                Data = new MaterialDownloadEntity { Type = type, DnldItems = dnldItems }
            });
        }

        /// <summary>
        /// The download progress of one material kind's items; the callback runs on the UI thread.
        /// </summary>
        public static void SetDownLoadProgressUp(ResourceTypes type, Action<DownloadEventHandleModel> downLoadProgressUp)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Material.SetDownLoadProgressUp",
                Data = new DownLoadProgressUpdateSetingEntity
                {
                    Type = type,
                    DownLoadProgressUpdate = item => Application.Current?.Dispatcher.BeginInvoke(new Action(() => downLoadProgressUp(item)))
                }
            });
        }

        #endregion

        #region 媒体库

        /// <summary>
        /// Adds an imported file's material to the media library; false when its file is already there.
        /// </summary>
        public static bool ImportMaterial(MaterialModel material)
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "Material.ImportMaterial", Data = material });
            return response?.Data is bool imported && imported;
        }

        public static void DeleteMaterial(List<MaterialModel> materials)
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Material.DeleteMaterial", Data = materials });
        }

        /// <summary>
        /// Stores the imported materials for the next start.
        /// </summary>
        public static void SaveMaterial()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Material.SaveMaterial" });
        }

        #endregion
    }
}
