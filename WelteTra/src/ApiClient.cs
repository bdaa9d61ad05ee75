/*
 * Forwards application requests across the SelneTro bridge. Each method builds a RequestEntity
 * whose Path is a dotted string naming the target and whose Data, when set, carries the argument,
 * then passes it to Entry.Instance.CallApi. Most methods discard the response; the rest unpack its
 * Data field or check its Code. The class keeps no state of its own, so the order of calls is set
 * by its callers: App calls InitEnvironment from its constructor and Exit from OnExit.
 */
using SelneTro.Bridge;
using SelneTro.Common;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace WelteTra
{
    /// <summary>
    /// Static and stateless; every request goes through the single shared Entry.Instance.
    /// </summary>
    internal static class ApiClient
    {
        public static void InitEnvironment()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "AppStart.InitRunEnvironment"
            };
            // The response is ignored, so the caller cannot tell whether initialisation succeeded.
            Entry.Instance.CallApi(requestEntity);
        }

        public static void InitSystemResource()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "AppStart.StartResourceTask"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        public static void Exit()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "AppStart.Exit"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        /// <returns></returns>
        public static UpdateResponseEntity CheckVersion()
        {
            var productVersion = new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            var requestEntity = new RequestEntity()
            {
                Path = "Update.CheckUpdate",
                Data = productVersion
            };
            var responseEntity = Entry.Instance.CallApi(requestEntity);
            // Returns null when there is no response or when Data is not an UpdateResponseEntity.
            return responseEntity?.Data as UpdateResponseEntity;
        }
        public static void StopAllCppProcess()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "AppStart.StopAllCppProcess"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="action">字体/贴纸/滤镜/转场/电影片尾/Logo/片头 字典</param>
        public static bool LoadingSystemData(Action<IServiceCollection> action)
        {
            var requestEntity = new RequestEntity()
            {
                Path = "AppStart.LoadingData",
                Data = action
            };
            var responseEntity = Entry.Instance.CallApi(requestEntity);
            // The unboxing cast requires Data to be a boxed bool; a null or differently typed Data
            // throws here instead of returning false.
            return (bool)responseEntity.Data;
        }

        /// <summary>
        /// 订阅升级新版本相关事件
        /// </summary>
        /// <param name="updateProgressAction">进度改变触发事件</param>
        /// <param name="downloadCompleteAction">下载完成事件</param>
        /// <param name="downloadErrorAction">下载出错事件</param>
        public static void AddUpdateVersionEvent(Action<int> updateProgressAction, Action<object, EventArgs> downloadCompleteAction, Action<Exception> downloadErrorAction)
        {
            // The three callbacks go across as one payload, so they are registered together in a
            // single call.
            var updateRequestEntity = new UpdateRequestEntity()
            {
                UpdateProgressAction = updateProgressAction,
                DownloadCompleteAction = downloadCompleteAction,
                DownloadErrorAction = downloadErrorAction
            };
            var requestEntity = new RequestEntity()
            {
                Path = "Update.Register",
                Data = updateRequestEntity
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 取消订阅升级新版本相关事件
        /// </summary>
        public static void RemoveUpdateVersionEvent()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Update.Ungister"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 开始下载新版本
        /// </summary>
        public static void StartUpdateVersion()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Update.StartDownload"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 停止下载新版本
        /// </summary>
        public static void StopUpdateVersion()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Update.CancelDownload"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 清除更新下载记录
        /// </summary>
        public static void ClearUpdateVersion()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Update.ClearUp"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 删除工程文件
        /// </summary>
        public static void DeleteProjectFile()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Project.DeleteProjectFile"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        public static bool CreateProject(AspectRatioModel ratioModel)
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Project.CreateProject",
                Data = ratioModel
            };
            var responseEntity = Entry.Instance.CallApi(requestEntity);
            // Same rule as LoadingSystemData: Data must be a boxed bool or the cast throws.
            return (bool)responseEntity.Data;
        }

        /// <summary>
        /// 获取画幅比例
        /// </summary>
        /// <returns></returns>
        public static IList<AspectRatioModel> GetAspectRatioModelList()
        {
            // Starts as an empty list so that a failed call returns an empty collection rather
            // than null.
            var list = new List<AspectRatioModel>();
            var requestEntity = new RequestEntity()
            {
                Path = "AspectRatio.GetAspectRatioModelList"
            };

            var responseEntity = Entry.Instance.CallApi(requestEntity);
            if (responseEntity.Code == (int)ResponseCode.Sucess)
            {
                // On success the empty default is replaced; if Data is not a
                // List<AspectRatioModel>, the as-cast makes the result null.
                list = responseEntity.Data as List<AspectRatioModel>;
            }
            return list;
        }

        /// <summary>
        /// 获取画幅比例
        /// </summary>
        /// <returns></returns>
        public static AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            // AspectRatioModel.Empty is returned whenever Code is not the success value.
            var model = AspectRatioModel.Empty;
            var requestEntity = new RequestEntity()
            {
                Path = "AspectRatio.GetAspectRatioModel",
                Data = ratioSize
            };
            var responseEntity = Entry.Instance.CallApi(requestEntity);
            if (responseEntity.Code == (int)ResponseCode.Sucess)
            {
                // A success response whose Data is another type yields null rather than Empty.
                model = responseEntity.Data as AspectRatioModel;
            }
            return model;
        }

        /// <summary>
        /// 暂停主预览
        /// </summary>
        public static void PauseMainPreview()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Preview.PauseMainPreview"
            };
            Entry.Instance.CallApi(requestEntity);
        }

        /// <summary>
        /// 自动保存工程
        /// </summary>
        public static void AutoSaveProject()
        {
            var requestEntity = new RequestEntity()
            {
                Path = "Project.AutoSaveProject"
            };
            Entry.Instance.CallApi(requestEntity);
        }
    }
}
